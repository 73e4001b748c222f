// Stand-in for the game engine's drawing (UnityEngine): Camera and its callbacks, GL, renderers, materials, textures, sprites.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        Matrix4x4 custom;
        bool hasCustom;

        // Nothing is drawn, so the default projection is the identity and no view matrix is kept.
        public void ResetProjectionMatrix()
        {
            hasCustom = false;
        }

        public void ResetWorldToCameraMatrix() { }

        public Matrix4x4 projectionMatrix
        {
            get { return hasCustom ? custom : Matrix4x4.identity; }
            set
            {
                custom = value;
                hasCustom = true;
            }
        }

        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        internal static void Render()
        {
            foreach (Camera cam in Object.FindObjectsOfType<Camera>())
            {
                foreach (string message in new string[] { "OnPreCull", "OnPreRender", "OnPostRender" })
                {
                    foreach (MonoBehaviour b in cam.GetComponents<MonoBehaviour>())
                    {
                        if (cam.enabled && b.started && PlayerLoop.Running(b))
                        {
                            PlayerLoop.Send(b, message, null);
                        }
                    }
                }
            }
        }
    }

    public static class GL
    {
        public static bool invertCulling;
    }

    public class Shader : Object
    {
        /// <summary>
        /// In this stub any name gives a new Shader carrying that name, unlike Unity, where Find
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s = new Shader();
            s.name = name;
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
            name = shader.name;
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public Color GetColor(string name)
        {
            Color c;
            return colors.TryGetValue(name, out c) ? c : Color.white;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }
    }

    public class MeshRenderer : Component
    {
        [SerializeField]
        Material m_Material;
        bool instanced;

        // As in the engine, the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!instanced && m_Material != null)
                {
                    m_Material = new Material(m_Material);
                    m_Material.name += " (Instance)";
                }
                instanced = true;
                return m_Material;
            }
            set
            {
                m_Material = value;
                instanced = true;
            }
        }
    }

    public class Texture2D : Object
    {
        /// <summary>
        /// This stub ignores the size, while Unity's Texture2D keeps it as width and height.
        /// </summary>
        public Texture2D(int width, int height)
        {
        }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// The texture, rect and pivot are ignored and an empty sprite comes back, unlike Unity,
        /// which builds the sprite from them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite();
        }
    }
}
