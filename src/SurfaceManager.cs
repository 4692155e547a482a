/*
 * Keeps the game's physical surface definitions in one list and looks them up by name, by id or by
 * mapped material name. The most recently constructed manager is published through Instance.
 * Dispose clears both the list and Instance, and lookups fail after that.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Materials;
using GarageGames.Torque.Util;

namespace NsMinigolf
{
    public class SurfaceManager:IDisposable
    {
        protected static SurfaceManager _instance;

        public static SurfaceManager Instance { get { return _instance; } }

        protected List<PhysicalSurfaceDefinition > _surfaceList;

        public List<PhysicalSurfaceDefinition> SurfaceList { get { return _surfaceList; } }

        public SurfaceManager()
        {
            _surfaceList = new List<PhysicalSurfaceDefinition>();
            _instance = this;
        }

        public void Dispose()
        {
            _surfaceList = null;
            _instance = null;
        }

        public uint AddSurface(PhysicalSurfaceDefinition def)
        {
            _surfaceList.Add(def);
            
            // Returns the list index of the new entry, 0 for the first; duplicates are not
            // checked.
            return (uint)(_surfaceList.Count - 1);
        }

        public PhysicalSurfaceDefinition FindSurface(string name)
        {
            foreach (PhysicalSurfaceDefinition def in _surfaceList)
            {
                if (def.Name == name) return def;
            }

            return null;
        }

        public PhysicalSurfaceDefinition FindSurfaceById(uint id)
        {
            foreach (PhysicalSurfaceDefinition def in _surfaceList)
            {
                // Compares def.Id, not the list position that AddSurface returns.
                if (def.Id == id) return def;
            }
            return null;
        }

        public PhysicalSurfaceDefinition FindSurfaceByMaterial(string material)
        {
            foreach (PhysicalSurfaceDefinition def in _surfaceList)
            {
                if (def.MaterialMapping != null)
                {
                    foreach (string mat in def.MaterialMapping)
                    {
                        // Case-insensitive comparison, unlike the exact name match in FindSurface;
                        // the first definition in list order wins.
                        if (string.Compare(mat, material, true) == 0)
                            return def;
                    }
                }
            }

            return null;
        }

        public PhysicalSurfaceDefinition GetDefaultSurface()
        {
            // Relies on the order of addition: entry 0 is the default surface and entry 1 the
            // default ball surface, so at least two surfaces must be added before
            // GetDefaultBallSurface is called.
            return _surfaceList[0];
        }

        public PhysicalSurfaceDefinition GetDefaultBallSurface()
        {
            return _surfaceList[1];
        }
    }
}
