/*
 * Manages cache folders under the APPDATA folder, with one shared Cache object per exact path
 * string, made through getCache and kept in a static table. CacheId and CachePath set up the known
 * folders in static constructors, which create the directories on first use. Clean keeps a
 * folder's newest files by creation time and deletes the rest, and CleanAll runs it on the log,
 * ppt and img folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DalraNor.Common
{
    public class Cache
    {
        public static class CacheId
        {
            public static string Temp;
            public static Cache Log, Ppt, Img;
            static CacheId()
            {
                Temp = Path.Combine(Environment.GetEnvironmentVariable("APPDATA"), @"DalraNor\Cache");
                // The folder Log.WriteLocalLog writes to.
                Log = getCache(Environment.GetEnvironmentVariable("APPDATA") + @"\DalraNor\log\");
                Ppt = getCache(Path.Combine(Temp, "ppt"));
                Img = getCache(Path.Combine(Temp, "img"));
            }
        }

        public static class CachePath
        {
            public static string userPng, userTxt, koutuPng, koutuCompletePng;
            static CachePath()
            {
                // Reading CacheId.Temp runs CacheId's static constructor first, so the log, ppt
                // and img folders exist before these two; only folders are created here, never the
                // files.
                var user = getCache(Path.Combine(CacheId.Temp, "user")).path;
                userPng = Path.Combine(user, "user.png");
                userTxt = Path.Combine(user, "user.txt");
                var koutu = getCache(Path.Combine(CacheId.Temp, "koutu")).path;
                koutuPng = Path.Combine(koutu, "koutu.png");
                koutuCompletePng = Path.Combine(koutu, "koutu_complete.png");
            }
        }

        public string cachePath;
        public string path => cachePath;

        private static Dictionary<string, Cache> _instances = new Dictionary<string, Cache>();

        private Cache(string cachePath)
        {
            this.cachePath = cachePath;
            CheckDir(cachePath, true);
            // Dictionary.Add throws on a repeated key, so instances are made only through
            // getCache, which checks the table first.
            _instances.Add(this.cachePath, this);
        }

        public void Clean(int KeepCount = 10)
        {
            if (CheckDir(cachePath))
            {
                // Only top-level files count. Example: with 15 files and KeepCount 10, the 5
                // oldest by creation time are deleted; KeepCount 0 deletes every top-level file.
                var files = Directory.GetFiles(cachePath).Select(f => new { f, fi = new FileInfo(f) }).OrderByDescending(f => f.fi.CreationTime).Select(f => f.fi.FullName).Skip(KeepCount);
                foreach (var file in files)
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
            }
        }

        /// <summary>
        /// Cleans the log, template and picture caches, keeping the newest KeepCount files of each.
        /// </summary>
        public static void CleanAll(int KeepCount = 10)
        {
            foreach (var cache in new[] { CacheId.Log, CacheId.Ppt, CacheId.Img })
            {
                cache.Clean(KeepCount);
            }
        }

        public void Delete()
        {
            // The instance stays in the table, so a later getCache for this path returns it
            // without re-creating the folder.
            Directory.Delete(cachePath, true);
        }

        public static Cache getCache(string cachePath)
        {
            if (_instances.ContainsKey(cachePath))
            {
                _instances.TryGetValue(cachePath, out var ret);
                return ret;
            }
            return new Cache(cachePath);
        }

        /// <summary>
        /// Returns true only when the file already existed; with isCreate it makes an empty file
        /// but still returns false. CheckDir follows the same rule for folders.
        /// </summary>
        public static bool CheckFile(string path, bool isCreate = false)
        {
            if (File.Exists(path))
            {
                return true;
            }
            if (isCreate)
            {
                File.Create(path).Dispose();
            }
            return false;
        }

        public static bool CheckDir(string path, bool isCreate = false)
        {
            if (Directory.Exists(path))
            {
                return true;
            }
            if (isCreate)
            {
                Directory.CreateDirectory(path);
            }
            return false;
        }
    }
}
