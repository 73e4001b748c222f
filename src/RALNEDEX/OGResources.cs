/*
 * Static helpers that load GameObject prefabs from Resources, either from any folder or from the
 * fixed Cars and Locations subfolders. The classes are abstract with protected constructors and
 * are used only through their static members.
 */
using UnityEngine;

namespace RALNEDEX
{
    public abstract class OGResources
    {
        protected OGResources()
        {
        }

        /// <summary>
        /// With the default empty folder, every GameObject asset under Resources is loaded.
        /// </summary>
        public static GameObject[] GetAll(string folder = "")
        {
            return Resources.LoadAll<GameObject>(folder);
        }

        public abstract class Cars
        {
            public static GameObject[] GetAll()
            {
                return Resources.LoadAll<GameObject>(FOLDER);
            }

            /// <summary>
            /// Builds a path such as Cars/name; Resources.Load returns null when no GameObject
            /// exists there.
            /// </summary>
            public static GameObject Load(string name)
            {
                return Resources.Load<GameObject>(FOLDER + "/" + name);
            }

            public const string FOLDER = "Cars";

            protected Cars()
            {
            }
        }

        public abstract class Locations
        {
            public static GameObject[] GetAll()
            {
                return Resources.LoadAll<GameObject>(FOLDER);
            }

            public static GameObject Load(string name)
            {
                return Resources.Load<GameObject>(FOLDER + "/" + name);
            }

            public const string FOLDER = "Locations";

            protected Locations()
            {
            }
        }



    }
}
