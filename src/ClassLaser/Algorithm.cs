/*
 * Holds two static helpers. One turns a GDI+ bitmap into a WPF image source by way of a GDI bitmap
 * handle, which it frees before returning. The other lists every file under a folder by recursing
 * into its subfolders.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ＱCＷApp.ClassLaser
{
    class Algorithm
    {

        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>  
        /// 将Bitmap转换为ImageSource数据源.  
        /// </summary>  
        public static ImageSource BitmapToImageSource(Bitmap bitmap)
        {
            // Each GetHbitmap call creates a new GDI handle that the caller owns, and it leaks
            // unless DeleteObject frees it below.
            IntPtr bitmapSource = bitmap.GetHbitmap();
            ImageSource imageSource = Imaging.CreateBitmapSourceFromHBitmap(bitmapSource, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            
            //repeated calls to Create image surce give random out of memory exeptions  
            // therfor we must release the old handle before a new ImageSource is created  
            if (!DeleteObject(bitmapSource))
            {
                // The parameterless Win32Exception picks up the last Win32 error, which the
                // SetLastError flag on the import keeps available.
                throw new Win32Exception();
            }
            return imageSource;
        }

        public static List<string> GetFilePaths(string dirPath)
        {
            List<string> lst_file = new List<string>();
            if (!Directory.Exists(dirPath))
            {
                // A missing folder gives null rather than an empty list; an existing empty folder
                // gives an empty list.
                return null;
            }
            else
            {
                DirectoryInfo root = new DirectoryInfo(dirPath);
                FileInfo[] files = root.GetFiles();
                foreach (FileInfo file in files)
                {
                    lst_file.Add(file.FullName);
                }
                // Files of this folder come first, then each subfolder's files, depth-first. For
                // example, root holding a.txt and sub\b.txt yields root\a.txt, then
                // root\sub\b.txt.
                DirectoryInfo[] dirs = root.GetDirectories();
                if (dirs.Length != 0)
                {
                    for (int i = 0; i < dirs.Length; i++)
                    {
                        List<string> files2 = GetFilePaths(dirs[i].FullName);
                        // Null means the subfolder no longer existed when visited, so it
                        // contributes nothing.
                        if (files2 != null)
                        {
                            foreach (string str in files2)
                            {
                                lst_file.Add(str);
                            }
                        }
                    }
                }
            }
            return lst_file;
        }

    }
}
