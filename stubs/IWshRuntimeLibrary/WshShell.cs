// Stand-in for the Windows Script Host's WshShell COM object (IWshRuntimeLibrary), which this
// machine does not have: it reads the target of an existing shortcut (.lnk) file.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }
    }

    public class WshShortcut : IWshShortcut
    {
        public WshShortcut(string pathLink)
        {
            FullName = pathLink;
            TargetPath = File.Exists(pathLink) ? ReadTargetPath(File.ReadAllBytes(pathLink)) : "";
        }

        public string FullName { get; }
        public string TargetPath { get; set; }

        /// <summary>
        /// Shell link format: a 76-byte header whose flags (offset 20) tell whether an item id
        /// list and a link info block follow; the link info holds the local base path and the
        /// common path suffix that make up the target.
        /// </summary>
        private static string ReadTargetPath(byte[] link)
        {
            var flags = BitConverter.ToUInt32(link, 20);
            var offset = 76;
            if ((flags & 1) != 0)
                offset += 2 + BitConverter.ToUInt16(link, offset);
            if ((flags & 2) == 0)
                return "";

            var basePath = ReadString(link, offset + BitConverter.ToInt32(link, offset + 16));
            var suffix = ReadString(link, offset + BitConverter.ToInt32(link, offset + 24));
            return basePath + suffix;
        }

        private static string ReadString(byte[] data, int start)
        {
            var end = Array.IndexOf(data, (byte)0, start);
            return Encoding.Default.GetString(data, start, end - start);
        }
    }
}
