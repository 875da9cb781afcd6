/*
 * Wraps file access so that level files are stored encrypted without callers handling it. With
 * shortening on, which the singleton Instance always uses, any path ending in .lvl is redirected
 * to the same path with x appended. Content of .lvlx files goes through Encryptor when written and
 * read. The line-based methods join or split .lvlx text on CRLF around a single whole-text
 * encryption step, while other files use plain File calls. Existence checks and app-package opens
 * accept either the given name or the name with x appended, and try the plain name first.
 */
using WelmeTor;
using MauiShared;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ChessKnocker {
    internal class MssFileSys {

        /// <summary>
        /// The only instance, because the constructor is private; it turns the .lvl to .lvlx
        /// mapping on.
        /// </summary>
        public static MssFileSys Instance = new MssFileSys(shallShortenAndEncrypt: true);

        private readonly bool shallShortenAndEncrypt;

        private MssFileSys(bool shallShortenAndEncrypt) {
            this.shallShortenAndEncrypt = shallShortenAndEncrypt;
        }/// ctor

        /// <summary>
        /// For .lvlx, the lines are joined with CRLF and encrypted as one text. WriteAllText maps
        /// the path again, which leaves a path already ending in .lvlx unchanged.
        /// </summary>
        public void WriteAllLines(string fullPath, IEnumerable<string> lines) {
            fullPath = GetFullPathX(fullPath);
            if (fullPath.EndsWith(".lvlx")) {
                var str = string.Join("\r\n", lines);
                WriteAllText(fullPath, str, false);
            } else {
                File.WriteAllLines(fullPath, lines);
            }
        }/// WriteAllLines

        /// <summary>
        /// For .lvlx, the decrypted text is split on CRLF, the reverse of WriteAllLines. An empty
        /// line list written that way comes back as one empty string.
        /// </summary>
        public string[] ReadAllLines(string fullPath) {
            fullPath = GetFullPathX(fullPath);
            if (fullPath.EndsWith(".lvlx")) {
                var str = ReadAllText(fullPath);
                return str.Split("\r\n");
            } else {
                return File.ReadAllLines(fullPath);
            }
        }/// ReadAllLines

        /// <summary>
        /// Unlike the read and write methods, this does not map the path. It checks the name as
        /// given and with x appended, so a .lvl path also finds its .lvlx.
        /// </summary>
        public bool Exists(string fullPath) {
            return File.Exists(fullPath)
                || File.Exists(fullPath + "x");
        }/// Exists

        /// <summary>
        /// Lists entries in the Android asset folder sub through the platform AppContext.
        /// </summary>
        public Li<string> ListAssetsDir(string sub) {
            return Microsoft.Maui.ApplicationModel.Platform.AppContext.Assets.List(sub).ToLi();
        }/// ListAssetsDir

        /// <summary>
        /// Blocks on the async MAUI check with .Result, once for sourcePath and once for sourcePath
        /// plus x.
        /// </summary>
        public bool AppPackageFileExists(string sourcePath) {
            return Microsoft.Maui.Storage.FileSystem.AppPackageFileExistsAsync(sourcePath).Result
                || Microsoft.Maui.Storage.FileSystem.AppPackageFileExistsAsync(sourcePath + "x").Result;
        }/// AppPackageFileExists

        /// <summary>
        /// Returns null when neither name exists, and the plain name wins when both do. The stream
        /// is not decrypted, so an x-suffixed asset is returned as stored.
        /// </summary>
        public Stream OpenAppPackageFile(string sourcePath) {
            Stream result = null;
            if (Microsoft.Maui.Storage.FileSystem.AppPackageFileExistsAsync(sourcePath).Result) {
                result = Microsoft.Maui.Storage.FileSystem.OpenAppPackageFileAsync(sourcePath).Result;
            } else if (Microsoft.Maui.Storage.FileSystem.AppPackageFileExistsAsync(sourcePath + "x").Result) {
                result = Microsoft.Maui.Storage.FileSystem.OpenAppPackageFileAsync(sourcePath + "x").Result;
            }
            return result;
        }/// OpenAppPackageFile

        /// <summary>
        /// With isAlreadyEncrypted true, the content is written unchanged even to .lvlx.
        /// </summary>
        public void WriteAllText(string fullPath, string content, bool isAlreadyEncrypted = false) {
            fullPath = GetFullPathX(fullPath);
            // Content flagged as already encrypted is written as is. Paths that do not end in
            // .lvlx are never encrypted here.
            if (!isAlreadyEncrypted && fullPath.EndsWith(".lvlx")) {
                content = Encryptor.Instance.ShortenAndEncrypt(content);
            }
            File.WriteAllText(fullPath, content);
        }/// WriteAllText

        public string ReadAllText(string fullPath) {
            fullPath = GetFullPathX(fullPath);
            var result = File.ReadAllText(fullPath);
            // With the default instance, every .lvl path arrives here as .lvlx and is decrypted.
            if (fullPath.EndsWith(".lvlx")) {
                result = Encryptor.Instance.DecryptAndExpand(result);
            }
            return result;
        }/// ReadAllText

        public string ReadFirstLine(string fullPath) {
            fullPath = GetFullPathX(fullPath);
            string result;
            if (fullPath.EndsWith(".lvlx")) {
                // An .lvlx file is decrypted whole and split, because it was encrypted as one
                // text. Other files are read only up to their first line, and First throws on an
                // empty file.
                result = ReadAllLines(fullPath)[0];
            } else {
                result = File.ReadLines(fullPath).First();
            }
            return result;
        }/// ReadFirstLine

        /// <summary>
        /// Appends x only to paths ending exactly in .lvl, so a/b.lvl becomes a/b.lvlx. A path
        /// already ending in .lvlx is left alone, so applying this twice gives the same path.
        /// </summary>
        private string GetFullPathX(string fullPath) {
            string result = fullPath;
            if (shallShortenAndEncrypt
                && fullPath.EndsWith(".lvl")) {
                result = fullPath + "x";
            }
            return result;
        }/// GetFullPathX
    }/// class MssFileSys
}/// namespace ChessKnocker
