/*
 * Pairs a source file with its target: either a downloaded temp file or a .bak backup, together
 * with the installed file it stands for.
 */
using System.IO;

namespace Telnerio.Media.Updater
{
    public class FileInfoPair
    {
        public FileInfoPair(FileInfo fitemp, FileInfo fidest)
        {
            this.Temp = fitemp;
            this.Dest = fidest;
        }

        public FileInfo Temp { get; set; }
        public FileInfo Dest { get; set; }
    }
}
