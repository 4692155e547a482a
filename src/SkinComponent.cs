/*
 * Reskins a shape by renaming entries in its material list. Each SkinMapping renames one entry of
 * a T3DTSRenderComponent's shape from MapFrom to MapTo, can rename it back, and remembers the
 * index of the entry it bound to. SkinComponent owns a list of these mappings and finds the
 * owner's shape render component on registration. After any change it runs _RefreshSkinMaps, which
 * restores every original name, fills in default mappings with the shape's first material name,
 * rebinds each mapping, applies them all and reloads the shape instance's materials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.T3D;
using GarageGames.Torque.Materials;

namespace NsMinigolf
{
    public class SkinMapping
    {
        protected string _mapFrom;
        protected string _mapTo;
        /// <summary>
        /// Records whether a source name was given at construction; it is not updated when MapFrom
        /// is filled in later, so it keeps marking a default mapping.
        /// </summary>
        protected bool _hasFrom;

        protected T3DTSRenderComponent _renderComponent;
        /// <summary>
        /// Index of the material list entry found by FindMap; it has meaning only once
        /// _renderComponent is set.
        /// </summary>
        protected int _mapIndex;

        /// <summary>
        /// True while the bound entry carries the MapTo name.
        /// </summary>
        protected bool _isMapped;

        public string MapFrom
        {
            get
            {
                return _mapFrom;
            }
            set
            {
                SetMapFrom(value);
            }
        }

        public string MapTo
        {
            get
            {
                return _mapTo;
            }
            set
            {
                SetMapTo(value);
            }
        }

        public bool HasFrom
        {
            get
            {
                return _hasFrom;
            }
        }

        public SkinMapping(string from, string to)
        {
            _mapFrom = from;
            _mapTo = to;
            _isMapped = false;
            _hasFrom = (MapFrom != null && MapFrom.Length > 0);
        }

        public SkinMapping(ref T3DTSRenderComponent renderComponent, string from, string to)
        {
            _mapFrom = from;
            _mapTo = to;
            _isMapped = false;
            _hasFrom = (MapFrom != null && MapFrom.Length > 0);
            FindMap(ref renderComponent);
        }

        public void SetMapFrom(string mapFrom)
        {
            // An equal name (case-sensitive string.Compare) changes nothing; otherwise the old
            // mapping is undone first, while _mapFrom still holds the name to restore.
            if (string.Compare(mapFrom, _mapFrom) == 0)
                return;

            UnapplyMap();
            _mapFrom = mapFrom;
        }

        public void SetMapTo(string mapTo)
        {
            if (string.Compare(mapTo, _mapTo) == 0)
                return;

            // Unapplying before the new target is stored puts the entry back to MapFrom; the new
            // target takes effect on the next ApplyMap.
            UnapplyMap();
            _mapTo = mapTo;
        }

        public bool FindMap(ref T3DTSRenderComponent renderComponent)
        {
            // Moving to a different render component first restores the name on the old one.
            if (_isMapped && renderComponent != _renderComponent)
                UnapplyMap();

            // The first material whose name equals MapFrom wins; with no match it returns false
            // and leaves any earlier binding in place.
            for (int i = 0; i < renderComponent.Shape.MaterialList.Length; ++i)
            {
                if (renderComponent.Shape.MaterialList[i].Name == _mapFrom)
                {
                    _renderComponent = renderComponent;
                    _mapIndex = i;
                    return true;
                }
            }

            return false;
        }

        public bool ApplyMap()
        {
            if (_renderComponent == null)
                return false;

            // Already mapped and already carrying the target name: nothing is changed and it
            // returns false.
            if (_isMapped && string.Compare(_renderComponent.Shape.MaterialList[_mapIndex].Name, _mapTo) == 0)
                return false;

            // Refresh follows each rename so that the entry takes up its new name.
            _renderComponent.Shape.MaterialList[_mapIndex].Name = _mapTo;
            _renderComponent.Shape.MaterialList[_mapIndex].Refresh();
            _isMapped = true;

            return true;
        }

        public bool UnapplyMap()
        {
            if (_renderComponent == null)
                return false;

            if (!_isMapped)
                return false;

            // Puts back the source name so the entry shows its original material again.
            _renderComponent.Shape.MaterialList[_mapIndex].Name = _mapFrom;
            _renderComponent.Shape.MaterialList[_mapIndex].Refresh();
            _isMapped = false;

            return true;
        }

        public RenderMaterial GetMapFromMaterial()
        {
            // Joins the shape's file path, a backslash and the skin name, so a path of Data\Shapes
            // and a name of red give Data\Shapes\red; it needs a bound render component.
            string texName = _renderComponent.Shape.FilePath + "\\" + _mapFrom;
            return MaterialManager.Lookup(texName);
        }

        public RenderMaterial GetMapToMaterial()
        {
            string texName = _renderComponent.Shape.FilePath + "\\" + _mapTo;
            return MaterialManager.Lookup(texName);
        }
    } /* SkinMapping */

    class SkinComponent : TorqueComponent
    {
        /// <summary>
        /// Mappings are applied in list order, and the first entry is the one GetSkin and
        /// GetSkinMaterial report.
        /// </summary>
        protected List<SkinMapping> _skinMap = new List<SkinMapping>();
        protected T3DTSRenderComponent _renderComponent;

        public List<SkinMapping> SkinMaps
        {
            get
            {
                return _skinMap;
            }
            set
            {
                // Assigning a list binds and applies it at once if the render component is already
                // known.
                _skinMap = value;
                _RefreshSkinMaps();
            }
        }

        public override void CopyTo(TorqueComponent dstComponent_)
        {
            base.CopyTo(dstComponent_);

            SkinComponent copy = (SkinComponent)dstComponent_;
            // The copy gets mappings of its own, so each object binds and keeps its own skin. A
            // default mapping stays one (no MapFrom) and is filled in from the copy's shape.
            copy.SkinMaps = SkinMaps.Select(m => new SkinMapping(m.HasFrom ? m.MapFrom : null, m.MapTo)).ToList();
        }

        public void SetSkinMap(string mapFrom, string mapTo)
        {
            bool hasFrom = (mapFrom != null && mapFrom.Length > 0);

            SkinMapping skinMap = null;
            for (int i = 0; i < _skinMap.Count; ++i)
            {
                // A match is either two default mappings (neither has a source name) or an equal
                // source name, so SetSkin always updates the single default mapping rather than
                // adding another.
                if (!_skinMap[i].HasFrom && !hasFrom ||
                    string.Compare(_skinMap[i].MapFrom, mapFrom) == 0)
                {
                    skinMap = _skinMap[i];
                    break;
                }
            }

            // An existing mapping gets the new target; otherwise a mapping is added, so calling
            // SetSkin twice still leaves one default mapping.
            if (skinMap != null)
                skinMap.MapTo = mapTo;
            else
                _skinMap.Add(new SkinMapping(mapFrom, mapTo));

            _RefreshSkinMaps();
        }

        public void SetSkin(string mapTo)
        {
            SetSkinMap(null, mapTo);
        }

        public void ClearSkins()
        {
            // Original names are restored before the list is emptied, because cleared mappings can
            // no longer undo their renames.
            foreach (SkinMapping skinMap in _skinMap)
                skinMap.UnapplyMap();
            _skinMap.Clear();
            _RefreshSkinMaps();
        }

        public string GetSkin(bool oldSkin)
        {
            if (_skinMap.Count > 0)
                return (oldSkin ? _skinMap[0].MapFrom : _skinMap[0].MapTo);
            else
                return _renderComponent.Shape.MaterialList[0].Name;
        }

        public RenderMaterial GetSkinMaterial(bool oldSkin)
        {
            if (_skinMap.Count > 0)
                return (oldSkin ?_skinMap[0].GetMapFromMaterial() : _skinMap[0].GetMapToMaterial());
            else
                return null;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            // Registration fails unless the owner has a shape render component.
            _renderComponent = Owner.Components.FindComponent<T3DTSRenderComponent>();
            if (_renderComponent == null)
                return false;

            _RefreshSkinMaps();

            return true;
        }

        protected void _RefreshSkinMaps()
        {
            if (_renderComponent == null)
                return;

            // The original names come back first, so each mapping binds by its original name and
            // never to a material that another mapping renamed, as with A→B followed by B→C.
            for (int i = 0; i < _skinMap.Count; ++i)
                _skinMap[i].UnapplyMap();

            for (int i = 0; i < _skinMap.Count; ++i)
            {
                // A default mapping takes the shape's first material name as its source, so
                // SetSkin("red") on a shape whose first material is "base" maps base to red.
                if (_skinMap[i].MapFrom == null)
                    _skinMap[i].MapFrom = _renderComponent.Shape.MaterialList[0].Name;
            }

            // All mappings bind before any applies. Applying renames materials, so binding in the
            // same loop could match a name that an earlier mapping just produced.
            for (int i = 0; i < _skinMap.Count; ++i)
                _skinMap[i].FindMap(ref _renderComponent);

            for (int i = 0; i < _skinMap.Count; ++i)
                _skinMap[i].ApplyMap();

            // Materials are reloaded once, after all the renames, so the shape instance picks up
            // the final names.
            _renderComponent.ShapeInstance.ReloadMaterials();
        }
    } /* SkinComponent */
} /* NsMinigolf */
