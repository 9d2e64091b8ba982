// Stand-in for the Unity engine (UnityEngine): not the engine; only what this project's scripts call, so they can run without it.
// Rendering, without drawing anything: renderers, meshes, materials, sprites, text, camera, particles.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine {
    public class Material : Object {
        /// <summary>
        /// For the engine's part: a new material, white.
        /// </summary>
        public Material(string name) { this.name = name; }

        public Material(Material source) {
            name = source.name;
            color = source.color;
        }

        public Color color { get; set; } = Color.white;
    }

    /// <summary>
    /// A placeholder: sprites have a name and nothing to draw.
    /// </summary>
    public class Sprite : Object {
        /// <summary>
        /// For the engine's part.
        /// </summary>
        public Sprite(string name) { this.name = name; }
    }

    public class Renderer : Component {
        Material[] mats = new Material[0];
        [NonSerialized] bool ownMaterial;

        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        /// <summary>
        /// The renderer's own instance: the first read copies a material shared with others (as
        /// after Instantiate), or makes a white one when there is none. Setting it assigns.
        /// </summary>
        public Material material {
            get {
                if (mats.Length == 0) {
                    mats = new[] { new Material("Default") };
                }
                else if (!ownMaterial) {
                    mats[0] = new Material(mats[0]) { name = mats[0].name + " (Instance)" };
                }
                ownMaterial = true;
                return mats[0];
            }
            set {
                mats = new[] { value };
                ownMaterial = true;
            }
        }

        public Material[] materials {
            get { return mats; }
            set {
                mats = value ?? new Material[0];
                ownMaterial = true;
            }
        }

        /// <summary>
        /// World box: the object's position, with the world scale as x and y size (a one-unit
        /// square scaled), and no depth.
        /// </summary>
        public virtual Bounds bounds {
            get {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), 0));
            }
        }
    }

    public class SpriteRenderer : Renderer {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }

    public class MeshRenderer : Renderer {
        /// <summary>
        /// With a TextMesh on the object, the box around its text (see TextMesh); otherwise as
        /// Renderer.
        /// </summary>
        public override Bounds bounds {
            get {
                TextMesh text = GetComponent<TextMesh>();
                return text != null ? text.TextBounds() : base.bounds;
            }
        }
    }

    public class MeshFilter : Component {
        public Mesh mesh { get; set; }
    }

    /// <summary>
    /// Vertices and uv, and one triangle list per submesh; a new mesh has one empty submesh.
    /// </summary>
    public class Mesh : Object {
        Vector3[] verts = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        List<int[]> subMeshes = new List<int[]> { new int[0] };

        public Vector3[] vertices {
            get { return (Vector3[])verts.Clone(); }
            set { verts = (Vector3[])value.Clone(); }
        }

        public Vector2[] uv {
            get { return (Vector2[])uvs.Clone(); }
            set { uvs = (Vector2[])value.Clone(); }
        }

        /// <summary>
        /// Reading gives the triangles of all submeshes in order; setting leaves one submesh.
        /// </summary>
        public int[] triangles {
            get { return subMeshes.SelectMany(t => t).ToArray(); }
            set { subMeshes = new List<int[]> { (int[])value.Clone() }; }
        }

        /// <summary>
        /// Growing adds empty submeshes; shrinking drops the last ones.
        /// </summary>
        public int subMeshCount {
            get { return subMeshes.Count; }
            set {
                while (subMeshes.Count < value) {
                    subMeshes.Add(new int[0]);
                }
                if (value >= 0 && value < subMeshes.Count) {
                    subMeshes.RemoveRange(value, subMeshes.Count - value);
                }
            }
        }

        public void SetTriangles(int[] triangles, int submesh) {
            subMeshes[submesh] = (int[])triangles.Clone();
        }

        // Nothing is drawn, so there are no normals or render bounds to keep.
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
        public void Optimize() { }
    }

    /// <summary>
    /// Text on a MeshRenderer, which AddComponent adds with it when the object has none.
    /// </summary>
    public class TextMesh : Component {
        // A stand-in font: each character is half as wide as a line is high, and a line is
        // characterSize high, both before the object's world scale.
        const float CharacterWidth = 0.5f;
        const float LineHeight = 1f;

        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public float characterSize { get; set; } = 1;

        internal override void OnAdded() {
            if (GetComponent<MeshRenderer>() == null) {
                gameObject.AddComponent<MeshRenderer>();
            }
        }

        /// <summary>
        /// The box the text takes, centred on the object's position: as wide as the longest line
        /// (rich-text tags such as &lt;b&gt; left out) times CharacterWidth, as high as the line
        /// count times LineHeight, both times characterSize and the world scale; no depth. Empty
        /// text has size zero. Rotation is ignored.
        /// </summary>
        internal Bounds TextBounds() {
            string[] lines = Regex.Replace(text ?? "", "<[^>]*>", "").Split('\n');
            int longest = lines.Max(l => l.Length);
            Vector3 s = transform.lossyScale;
            Vector3 size = longest == 0 ? Vector3.zero : new Vector3(
                longest * CharacterWidth * characterSize * Math.Abs(s.x),
                lines.Length * LineHeight * characterSize * Math.Abs(s.y), 0);
            return new Bounds(transform.position, size);
        }
    }

    public class Camera : Behaviour {
        /// <summary>
        /// The first enabled camera on a running object; null when there is none.
        /// </summary>
        public static Camera main {
            get { return Engine.Live<Camera>().FirstOrDefault(c => c.enabled); }
        }

        /// <summary>
        /// Screen maps to world one to one: the ray starts at (x, y, camera z) and points along +z.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) {
            return new Ray(new Vector3(position.x, position.y, transform.position.z), new Vector3(0, 0, 1));
        }
    }

    /// <summary>
    /// Keeps the particles that Emit made; nothing moves, ages or emits by itself.
    /// </summary>
    public class ParticleSystem : Component {
        public struct Particle {
            public Color color { get; set; }
        }

        [NonSerialized] List<Particle> particles = new List<Particle>();

        public Color startColor { get; set; } = Color.white;
        public float startLifetime { get; set; } = 5;
        public float startSize { get; set; } = 1;
        public float emissionRate { get; set; } = 10;
        public bool enableEmission { get; set; } = true;

        /// <summary>
        /// Adds count particles of startColor.
        /// </summary>
        public void Emit(int count) {
            for (int i = 0; i < count; i++) {
                particles.Add(new Particle { color = startColor });
            }
        }

        /// <summary>
        /// Copies as many particles as fit into the array and returns that number.
        /// </summary>
        public int GetParticles(Particle[] particles) {
            int count = Math.Min(particles.Length, this.particles.Count);
            this.particles.CopyTo(0, particles, 0, count);
            return count;
        }

        /// <summary>
        /// The first size particles of the array replace the system's.
        /// </summary>
        public void SetParticles(Particle[] particles, int size) {
            this.particles = particles.Take(size).ToList();
        }

        public void Clear() { particles.Clear(); }
    }
}
