/*
 * Holds one surface's physics settings: sliding, rolling and impact friction, restitution, force,
 * material, bounce sound id and out-of-bounds, lava and snow flags. The Torque XML deserializer
 * fills the fields through the private Xml properties, and the public accessors only read them.
 * The parameterless constructor registers the instance with SurfaceManager and locks it. A
 * temporary instance stays unregistered and unlocked, so it can receive a CopyTo from a registered
 * one and then be adjusted through the setters.
 */
using System;
using System.Xml.Serialization;
using GarageGames.Torque.Core;

namespace NsMinigolf
{
    public class PhysicalSurfaceDefinition
    {

        protected string _name;
        /// <summary>
        /// True for every registered instance; the three setters throw while it is set, and CopyTo
        /// leaves the target's own value as it was.
        /// </summary>
        protected bool _locked;
        /// <summary>
        /// Assigned by SurfaceManager.AddSurface; a temporary instance keeps 0 unless CopyTo
        /// overwrites it with the source's id.
        /// </summary>
        protected uint _id;
        protected string[] _materialMapping;
        protected float _frictionSliding;
        protected float _frictionRolling;
        protected float _frictionImpact;
        /// <summary>
        /// Starts at 1, while the other numbers and flags start at zero or false.
        /// </summary>
        protected float _restitution = 1;
        protected float _force;
        protected int _material;
        protected uint _bounceSfxId;
        protected bool _isOob;
        protected bool _isOobImmediate;
        protected bool _isLava;
        protected bool _isSnow;


        #region Public Accessors

        public string Name
        {
            get { return _name; }
        }

        public uint Id
        {
            get { return _id; }
        }

        public string[] MaterialMapping
        {
            get { return _materialMapping; }
        }

        public float FrictionSliding
        {
            get { return _frictionSliding; }
        }

        public float FrictionRolling
        {
            get { return _frictionRolling; }
        }

        public float FrictionImpact
        {
            get { return _frictionImpact; }
        }

        public float Restitution
        {
            get { return _restitution; }
        }

        public float Force
        {
            get { return _force; }
        }

        public int Material
        {
            get { return _material; }
        }

        public uint BounceSfxId
        {
            get { return _bounceSfxId; }
        }

        /// <summary>
        /// True when either flag is set, so a surface marked only IsOobImmediate also reports
        /// IsOob.
        /// </summary>
        public bool IsOob
        {
            get { return _isOob || _isOobImmediate; }
        }

        public bool IsOobImmediate
        {
            get { return _isOobImmediate; }
        }

        public bool IsLava
        {
            get { return _isLava; }
        }

        public bool IsSnow
        {
            get { return _isSnow; }
        }

        #endregion

        #region Xml Deserialization

        /// <summary>
        /// These private properties only carry the XmlElement names for loading; once loaded,
        /// values change only through the setters on an unlocked instance or through CopyTo.
        /// </summary>
        [TorqueXmlDeserializeInclude]
        [XmlElement(ElementName = "Name")]
        String NameXml
        {
            get { return _name; }
            set { _name = value; }
        }

        [TorqueXmlDeserializeInclude]
        [XmlElement(ElementName="MaterialMappings")]
        String[] MaterialMappingXml
        {
            get { return _materialMapping; }
            set { _materialMapping = value; }
        }

        [TorqueXmlDeserializeInclude]
        [XmlElement(ElementName = "FrictionSliding")]
        float FrictionSlidingXml
        {
            get { return _frictionSliding; }
            set { _frictionSliding = value; }
        }

        [TorqueXmlDeserializeInclude]
        [XmlElement(ElementName = "FrictionRolling")]
        float FrictionRollingXml
        {
            get { return _frictionRolling; }
            set { _frictionRolling = value; }
        }

        [TorqueXmlDeserializeInclude]
        [XmlElement(ElementName = "FrictionImpact")]
        float FrictionImpactXml
        {
            get { return _frictionImpact; }
            set { _frictionImpact = value; }
        }

        [TorqueXmlDeserializeInclude]
        [XmlElement(ElementName = "Restitution")]
        float RestitutionXml
        {
            get { return _restitution; }
            set { _restitution = value; }
        }

        [TorqueXmlDeserializeInclude]
        [XmlElement(ElementName = "Force")]
        float ForceXml
        {
            get { return _force; }
            set { _force = value; }
        }

        [TorqueXmlDeserializeInclude]
        [XmlElement(ElementName = "Material")]
        int MaterialXml
        {
            get { return _material; }
            set { _material = value; }
        }

        [TorqueXmlDeserializeInclude]
        [XmlElement(ElementName = "BounceSfxId")]
        uint BounceSfxIdXml
        {
            get { return _bounceSfxId; }
            set { _bounceSfxId = value; }
        }

        [TorqueXmlDeserializeInclude]
        [XmlElement(ElementName = "IsOob")]
        bool IsOobXml
        {
            // Reading ORs in _isOobImmediate, as IsOob does, but writing sets only _isOob.
            get { return _isOob || _isOobImmediate; }
            set { _isOob = value; }
        }

        [TorqueXmlDeserializeInclude]
        [XmlElement(ElementName = "IsOobImmediate")]
        bool IsOobImmediateXml
        {
            get { return _isOobImmediate; }
            set { _isOobImmediate = value; }
        }

        [TorqueXmlDeserializeInclude]
        [XmlElement(ElementName = "IsLava")]
        bool IsLavaXml
        {
            get { return _isLava; }
            set { _isLava = value; }
        }

        [TorqueXmlDeserializeInclude]
        [XmlElement(ElementName = "IsSnow")]
        bool IsSnowXml
        {
            get { return _isSnow; }
            set { _isSnow = value; }
        }

        #endregion

        /// <summary>
        /// Every instance made this way is registered and locked, so calling SetFriction,
        /// SetRestitution or SetFlags on it throws.
        /// </summary>
        public PhysicalSurfaceDefinition()
        {
            _id = SurfaceManager.Instance.AddSurface(this);
            _locked = true;
        }

        /// <summary>
        /// With temporary true the instance is not registered, keeps id 0 and is unlocked; with
        /// false it behaves like the parameterless constructor.
        /// </summary>
        public PhysicalSurfaceDefinition(bool temporary)
        {
            if (!temporary)
            {
                _id = SurfaceManager.Instance.AddSurface(this);
            }
            _locked = !temporary;
        }

        /// <summary>
        /// Copies every field except _locked, including the id, so an unlocked copy still carries
        /// the source's id. The MaterialMapping array is shared by reference, so changing an
        /// element through one object changes it in the other.
        /// </summary>
        public void CopyTo(ref PhysicalSurfaceDefinition other)
        {
            other._name = _name;
            other._frictionSliding = _frictionSliding;
            other._frictionRolling = _frictionRolling;
            other._frictionImpact = _frictionImpact;
            other._restitution = _restitution;
            other._force = _force;
            other._materialMapping = _materialMapping;
            other._material = _material;
            other._id = _id;
            other._bounceSfxId = _bounceSfxId;
            other._isOob = _isOob;
            other._isOobImmediate = _isOobImmediate;
            other._isLava = _isLava;
            other._isSnow = _isSnow;
        }

        /// <summary>
        /// A null argument leaves that value unchanged; SetFriction(null, 0.2f, null) changes only
        /// rolling friction.
        /// </summary>
        public void SetFriction(float? sliding, float? rolling, float? impact)
        {
            // The lock is checked before any field is written, so a locked instance is left
            // untouched.
            if (this._locked)
            {
                // A locked definition refuses the change.
                throw new Exception("Cannot set friction parameters on locked PhysicalSurfaceDefinition!");
                return;
            }

            if (sliding != null)
            {
                this._frictionSliding = sliding.Value;
            }
            if (rolling != null)
            {
                this._frictionRolling = rolling.Value;
            }
            if (impact != null)
            {
                this._frictionImpact = impact.Value;
            }
        }

        public void SetRestitution(float restitution)
        {
            if (this._locked)
            {
                throw new Exception("Cannot set friction parameters on locked PhysicalSurfaceDefinition!");
                return;
            }

            this._restitution = restitution;
        }

        /// <summary>
        /// Null arguments leave their flag unchanged; setting isOobImmediate to true makes IsOob
        /// true whatever _isOob holds.
        /// </summary>
        public void SetFlags(bool? isOob, bool? isOobImmediate, bool? isLava, bool? isSnow)
        {
            if (this._locked)
            {
                throw new Exception("Cannot set friction parameters on locked PhysicalSurfaceDefinition!");
                return;
            }

            if (isOob != null)
            {
                this._isOob = isOob.Value;
            }

            if (isOobImmediate != null)
            {
                this._isOobImmediate = isOobImmediate.Value;
            }

            if (isLava != null)
            {
                this._isLava = isLava.Value;
            }

            if (isSnow != null)
            {
                this._isSnow = isSnow.Value;
            }
        }

    }

}
