/*
 * Serves the request's file operations from the local disk: each path goes through Resolve, which
 * can join a name to the path and then expands "~" paths with the request context. The stream,
 * copy, move and listing members are thin wrappers over System.IO. Existence checks go through E,
 * and listings wrap each found entry in a PathEntry.
 */
using System.IO;

namespace QuickBooksRequests {
    // The request's "file.service": files and folders on the local disk ("~" paths from the request's root).
    // GetLastModified gives the time of the last change (epoch milliseconds). E tells "file", "dir" or "" (none).
    internal sealed class FileResourceLoader : IExtendedStore {
        private RequestContext context;

        public FileResourceLoader(RequestContext context) {
            this.context = context;
        }
        private string Resolve(string path, string name) {
            // When NameMapper.p accepts name, path is used on its own; otherwise name is joined to
            // path with Path.Combine.
            string full = NameMapper.p(name) ? path : Path.Combine(path, name);
            // Only paths containing '~' are handed to NameMapper.q; others are used as given.
            return full.IndexOf('~') >= 0 ? NameMapper.q(context, full) : full;
        }

        public Stream OpenRead(string path, string mode, bool shared) {
            // Shared mode lets other handles read and write while this one is open; otherwise they
            // may only read.
            return new FileStream(Resolve(path, null), FileMode.Open, FileAccess.Read, shared ? FileShare.ReadWrite : FileShare.Read);
        }
        public Stream OpenWrite(string path, string mode, bool shared) {
            // A mode containing 'a' or '+' appends; any other mode, null included, uses
            // FileMode.Create and replaces the file's contents.
            bool append = mode != null && (mode.IndexOf('a') >= 0 || mode.IndexOf('+') >= 0);
            return new FileStream(Resolve(path, null), append ? FileMode.Append : FileMode.Create, FileAccess.Write, shared ? FileShare.ReadWrite : FileShare.None);
        }
        public void Rename(string source, string target) {
            string to = Resolve(target, null);
            // File.Move fails when the target exists, so an existing target is deleted first and
            // is lost even if the move then fails.
            if (File.Exists(to)) {
                File.Delete(to);
            }
            File.Move(Resolve(source, null), to);
        }
        public void Delete2(string path) {
            string full = Resolve(path, null);
            if (Directory.Exists(full)) {
                // Folders are removed with all their contents.
                Directory.Delete(full, true);
            } else {
                File.Delete(full);
            }
        }
        public void CreateDirectory(string path) {
            Directory.CreateDirectory(Resolve(path, null));
        }
        public string GetFileName(string path) {
            // The path is used as given, without Resolve.
            return Path.GetFileName(path);
        }
        public long GetLastModified(string path) {
            string full = Resolve(path, null);
            // Checks both kinds so that a folder also has a time.
            if (!File.Exists(full) && !Directory.Exists(full)) {
                throw new FileNotFoundException("The file '" + path + "' does not exist.", full);
            }
            // Uses the UTC write time, so the result does not depend on the machine's time zone.
            return TimeConverter.p(File.GetLastWriteTimeUtc(full).Ticks);
        }

        public void Write(string path, string name, string content) {
            File.WriteAllText(Resolve(path, name), content);
        }
        public void Append(string path, string name, string content) {
            File.AppendAllText(Resolve(path, name), content);
        }
        public string Read(string path, string name) {
            return File.ReadAllText(Resolve(path, name));
        }
        public bool Exists(string path, string name) {
            // True for files and for folders, because E returns a non-empty kind for both.
            return E(path, name).Length > 0;
        }
        // keeps a copy of the file (path) under name; Restore copies it back
        public void Save(string path, string name) {
            // Overwrites an existing copy.
            File.Copy(Resolve(path, null), Resolve(name, null), true);
        }
        public void Restore(string path, string name) {
            File.Copy(Resolve(name, null), Resolve(path, null), true);
        }
        public string GetDirectory(string path) {
            return Path.GetDirectoryName(Resolve(path, null));
        }
        public IPathMetadata[] List(string path, string pattern, string options) {
            string folder = Resolve(path, null);
            // When NameMapper.p accepts the pattern, "*" is used and every entry in the folder is
            // listed.
            string[] entries = Directory.GetFileSystemEntries(folder, NameMapper.p(pattern) ? "*" : pattern);
            IPathMetadata[] result = new IPathMetadata[entries.Length];
            for (int i = 0; i < entries.Length; i++) {
                // Each entry keeps the full path that Directory.GetFileSystemEntries returns.
                result[i] = new PathEntry(entries[i]);
            }
            return result;
        }
        public string E(string path, string name) {
            string full = Resolve(path, name);
            // A file wins over a folder, and "" means neither exists.
            return File.Exists(full) ? "file" : (Directory.Exists(full) ? "dir" : "");
        }
        public IPathMetadata[] g(string path, string pattern, string options) {
            return List(path, pattern, options);
        }

        private sealed class PathEntry : IPathMetadata {
            private string path;
            internal PathEntry(string path) {
                this.path = path;
            }
            public string G {
                get { return path; }
            }
        }
    }

    // A file or folder found by IExtendedStore.List: G is its path.
    internal interface IPathMetadata {
        string G { get; }
    }
}
