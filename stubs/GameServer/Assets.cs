// Part of the stand-in of the game's server (stubs/GameServer): it stands in for the game's real
// server, which is not part of this project.
//
// The asset host (the Config's AssetsURL, http://127.0.0.1:<port>/assets/): GET
// assets/<platform>/<file> answers, for any platform folder, from the bundles folder
// (stubs/GameServer/Bundles by default):
// - <bundle>.unity3d: that file. A bundle is text, one asset path a line, as the engine stand-in's
//   AssetBundle reads it; its first path is its main asset, whose last part names the bundle (the
//   client looks a bundle up by its main asset's name); a line "# version <n>" gives its version (1
//   when there is none).
// - assetMap.txt: a line "<asset name>\t<bundle>" for each asset of each bundle (an asset name is the
//   path's last part; the first bundle to list a name keeps it).
// - bundleTable.txt: two lines a bundle, "<bundle>\t<version>" and the MD5 of its data (the client
//   reads every other line).
// Anything else, or a missing bundles folder, answers 404. The folder is read at each request, so a
// raised version is served at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    public sealed partial class Server
    {
        private string m_BundlesFolder;

        /// <summary>
        /// The folder of the bundle files the asset host serves.
        /// </summary>
        public string BundlesFolder
        {
            get
            {
                if (m_BundlesFolder == null)
                {
                    m_BundlesFolder = Path.GetFullPath(Path.Combine(FindTablesFolder(), "..", "..", "..", "stubs", "GameServer", "Bundles"));
                }
                return m_BundlesFolder;
            }
            set { m_BundlesFolder = value; }
        }

        /// <summary>
        /// Answers a request under assets/ and returns true; false leaves other requests to the
        /// actions.
        /// </summary>
        private bool _AnswerAsset(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.Trim('/');
            if (!path.StartsWith("assets/", StringComparison.Ordinal))
            {
                return false;
            }
            string[] parts = path.Split('/');
            byte[] body = null;
            if (parts.Length == 3 && Directory.Exists(BundlesFolder))
            {
                body = _AssetFile(parts[2]);
            }
            HttpListenerResponse response = context.Response;
            response.StatusCode = body == null ? 404 : 200;
            if (body != null)
            {
                response.ContentType = "application/octet-stream";
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
            response.Close();
            if (Log != null)
            {
                Log.WriteLine(context.Request.HttpMethod + " " + path + " -> " + response.StatusCode);
            }
            return true;
        }

        /// <summary>
        /// The data of one file of the host; null when there is no such file.
        /// </summary>
        private byte[] _AssetFile(string name)
        {
            string[] files = Directory.GetFiles(BundlesFolder, "*.unity3d");
            Array.Sort(files, StringComparer.Ordinal);
            if (name == "assetMap.txt" || name == "bundleTable.txt")
            {
                StringBuilder text = new StringBuilder();
                HashSet<string> assets = new HashSet<string>();
                foreach (string file in files)
                {
                    string bundle = Path.GetFileNameWithoutExtension(file);
                    byte[] data = File.ReadAllBytes(file);
                    int version = 1;
                    List<string> paths = new List<string>();
                    foreach (string raw in Encoding.UTF8.GetString(data).Split('\n'))
                    {
                        string line = raw.Trim();
                        if (line.StartsWith("# version ", StringComparison.Ordinal))
                        {
                            int.TryParse(line.Substring("# version ".Length), out version);
                        }
                        else if (line.Length > 0 && line[0] != '#')
                        {
                            paths.Add(line);
                        }
                    }
                    if (name == "bundleTable.txt")
                    {
                        text.Append(bundle + "\t" + version + "\n" + Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant() + "\n");
                        continue;
                    }
                    foreach (string asset in paths)
                    {
                        if (assets.Add(Path.GetFileName(asset)))
                        {
                            text.Append(Path.GetFileName(asset) + "\t" + bundle + "\n");
                        }
                    }
                }
                return Encoding.UTF8.GetBytes(text.ToString());
            }
            foreach (string file in files)
            {
                if (Path.GetFileName(file) == name)
                {
                    return File.ReadAllBytes(file);
                }
            }
            return null;
        }
    }
}
