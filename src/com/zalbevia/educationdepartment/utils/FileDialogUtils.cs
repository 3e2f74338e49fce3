/*
 * Opens Windows' open-file dialog through GetOpenFileName in Comdlg32.dll: OpenFile fills an
 * OPENFILENAME structure with a title, start folder, filter, flags and preallocated buffers, and
 * returns the path the dialog writes back, or null.
 */
using System;
using System.Runtime.InteropServices;

namespace com.zalbevia.educationdepartment.utils
{
    public static class FileDialogUtils
    {
        /// <summary>
        /// Field order and types follow the native OPENFILENAME structure, so sequential layout
        /// lets the marshaller pass it directly; CharSet.Auto selects the Unicode version of the
        /// call on current Windows.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        class OpenFileName
        {
            public int structSize = 0;
            public IntPtr dlgOwner = IntPtr.Zero;
            public IntPtr instance = IntPtr.Zero;
            public string filter = null;
            public string customFilter = null;
            public int maxCustFilter = 0;
            public int filterIndex = 0;
            public string file = null;
            public int maxFile = 0;
            public string fileTitle = null;
            public int maxFileTitle = 0;
            public string initialDir = null;
            public string title = null;
            public int flags = 0;
            public short fileOffset = 0;
            public short fileExtension = 0;
            public string defExt = null;
            public IntPtr custData = IntPtr.Zero;
            public IntPtr hook = IntPtr.Zero;
            public string templateName = null;
            public IntPtr reservedPtr = IntPtr.Zero;
            public int reservedInt = 0;
            public int flagsEx = 0;
        }

        [DllImport("Comdlg32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = CharSet.Auto)]
        static extern bool GetOpenFileName([In, Out] OpenFileName ofn);

        /// <summary>
        /// Windows' open-file dialog; the chosen path, or null when cancelled.
        /// </summary>
        public static string OpenFile(string title, string initialDir, string filter)
        {
            OpenFileName ofn = new OpenFileName();
            // The API checks structSize against the size of the structure it expects, so it must
            // hold the marshalled size.
            ofn.structSize = Marshal.SizeOf(ofn);
            // The filter is pairs of description and pattern separated by null characters and
            // ended by two.
            ofn.filter = filter;
            // 256 null characters form the buffer for the full path, and maxFile tells the dialog
            // its capacity; fileTitle likewise gets 64 for the bare file name.
            ofn.file = new string(new char[256]);
            ofn.maxFile = ofn.file.Length;
            ofn.fileTitle = new string(new char[64]);
            ofn.maxFileTitle = ofn.fileTitle.Length;
            ofn.initialDir = initialDir;
            ofn.title = title;
            // OFN_EXPLORER | OFN_FILEMUSTEXIST | OFN_PATHMUSTEXIST | OFN_NOCHANGEDIR
            ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000008;
            // On success the chosen path has been written into the file buffer and marshalled back
            // into ofn.file; a cancel or error returns false and gives null.
            return GetOpenFileName(ofn) ? ofn.file : null;
        }
    }
}
