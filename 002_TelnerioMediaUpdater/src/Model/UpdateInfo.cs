using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Telnerio.Media.Updater.Model
{
    [Serializable]
    public class Description
    {
        public Version Version { get; set; }
        public DateTime Date { get; set; }
        public bool Force { get; set; }
        public object Content { get; set; }
        public string Newest { get; set; }
    }

    [Serializable]
    public class UpdateFile : DictionaryModel
    {
        public string Hash { get; set; }
        public string PathName { get; set; }
        public string Extension { get; set; }
        public bool Compressed { get; set; }
        public bool OverWrite { get; set; } = false;   //文件是否覆盖已存在的
        public bool RunAfter { get; set; }    //下载文件后是否执行
    }

    public enum UpdateStatus
    {
        None,
        等待上传,
        正在上传,
        上传错误,
        上传完成,

        等待下载,
        正在下载,
        下载错误,
        下载完成,
    }

    [Serializable]
    public class UpdateInfo
    {
        /// <summary>
        /// Defaults to the server root constant; UpdateCheck overwrites it with the root path
        /// actually used.
        /// </summary>
        public string RootPath { get; set; } = Kernel.RefitUpdater.ServerRootPath;
        public string AppName { get; set; }
        public Version ServerVersion { get; set; }
        public DateTime PublishDate { get; set; }
        /// <summary>
        /// ClientVersion, ServerUri and LocalUri are not stored in info.xml, so callers set them
        /// after parsing.
        /// </summary>
        public Version ClientVersion { get; set; }

        public Uri ServerUri { get; set; }
        public Uri LocalUri { get; set; }

        public bool ForceUpdate { get; set; }
        public List<Description> Descriptions { get; private set; } = new List<Description>();
        /// <summary>
        /// Null when no description's Version equals ServerVersion exactly; Version equality
        /// compares every component, so 1.2 does not match 1.2.0.
        /// </summary>
        public Description CurrentDescription => Descriptions.FirstOrDefault(d => d.Version == ServerVersion);

        public List<UpdateFile> Files { get; private set; } = new List<UpdateFile>();

        /// <summary>
        /// Uses the same element names that From reads. Dates are written by XElement in XML date
        /// format and read back with DateTime.Parse.
        /// </summary>
        public virtual XDocument ToDocument()
        {
            XDeclaration xDeclaration = new XDeclaration("1.0", "utf-8", "yes");
            return new XDocument(xDeclaration,
                new XElement("Update",
                    new XElement("AppName", AppName),
                    new XElement("Version", ServerVersion.ToString()),
                    new XElement("Date", PublishDate),
                    new XElement("Force", ForceUpdate),
                    new XElement("Descriptions",
                        Descriptions.Select(d => new XElement("Description",
                            new XElement("Version", d.Version.ToString()),
                            new XElement("Date", d.Date),
                            new XElement("Force", d.Force),
                            new XElement("Content", d.Content)
                        )).ToArray()
                    ),
                    new XElement("Files",
                        Files.Select(f => new XElement("File",
                            new XElement("Hash", f.Hash),
                            new XElement("PathName", f.PathName),
                            new XElement("OverWrite", f.OverWrite),
                            new XElement("RunAfter", f.RunAfter),
                            new XElement("Compressed", f.Compressed)
                        )).ToArray()
                    )
                )
            );
        }

        /// <summary>
        /// Each element listed must be present, because a missing one makes .Value throw
        /// NullReferenceException. Malformed bool, date or version text throws from the Parse
        /// calls. Newest and Extension are not read from the XML.
        /// </summary>
        public static UpdateInfo From(XDocument document)
        {
            var root = document.Root;
            var info = new UpdateInfo
            {
                AppName = root.Element("AppName").Value,
                PublishDate = DateTime.Parse(root.Element("Date").Value),
                ServerVersion = new Version(root.Element("Version").Value),
                ForceUpdate = bool.Parse(root.Element("Force").Value),
                Descriptions = root.Element("Descriptions").Elements("Description").Select(e => new Description
                {
                    Version = new Version(e.Element("Version").Value),
                    Date = DateTime.Parse(e.Element("Date").Value),
                    Force = bool.Parse(e.Element("Force").Value),
                    Content = e.Element("Content").Value
                }).ToList(),

                Files = root.Element("Files").Elements("File").Select(e => new UpdateFile
                {
                    Hash = e.Element("Hash").Value,
                    PathName = e.Element("PathName").Value,
                    OverWrite = bool.Parse(e.Element("OverWrite").Value),
                    RunAfter = bool.Parse(e.Element("RunAfter").Value),
                    Compressed = bool.Parse(e.Element("Compressed").Value),
                }).ToList()
            };

            return info;
        }

        public string RemotePath => RootPath + "/" + AppName;
        public string RemotePathXml => RemotePath + "/info.xml";
        /// <summary>
        /// For example, root ".AutoUpdate", app "App", version 1.2.0 and PathName "bin/a.dll" give
        /// ".AutoUpdate/App/1.2.0/bin/a.dll".
        /// </summary>
        public string RemotePathFile(UpdateFile item) => RemotePath + "/" + ServerVersion + "/" + item.PathName;

        public string LocalPath(UpdateFile item)
        {
            // The trailing backslash makes the prefix check end at a directory boundary, so a
            // sibling folder such as C:\AppOld does not count as inside C:\App.
            var basePath = LocalUri.OriginalString + @"\";
            var localPath = basePath + item.PathName;
            var fullBase = Path.GetFullPath(basePath);
            var fullPath = Path.GetFullPath(localPath);
            // The case-insensitive match suits Windows paths; a PathName such as ..\x.dll resolves
            // outside the base and throws. The unnormalized path is returned.
            if (!fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException($"文件路径[{item.PathName}]不在目录[{LocalUri.OriginalString}]内");
            }
            return localPath;
        }
    }
}
