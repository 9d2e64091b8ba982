// Stand-in for the Unity engine (UnityEngine): not the engine; only what this project's scripts call, so they can run without it.
// Resources: text files loaded from the Resources folder beside the program.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public static class Resources {
        /// <summary>
        /// A TextAsset with the text of the file at path (without its extension, any extension
        /// matches) under the Resources folder in the program's directory
        /// (AppContext.BaseDirectory); null when there is none.
        /// </summary>
        public static Object Load(string path) {
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (!Directory.Exists(root)) {
                return null;
            }
            string wanted = path.Replace('\\', '/').Trim('/');
            string found = null;
            foreach (string file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)) {
                string relative = Path.GetRelativePath(root, file).Replace('\\', '/');
                if (relative.Substring(0, relative.Length - Path.GetExtension(relative).Length) == wanted) {
                    found = file;
                    break;
                }
            }
            return found == null ? null : new TextAsset(Path.GetFileNameWithoutExtension(found), File.ReadAllText(found));
        }
    }

    public class TextAsset : Object {
        internal TextAsset(string name, string text) {
            this.name = name;
            this.text = text;
        }

        public string text { get; }
    }
}
