/*
 * Converts between files on disk and byte arrays. File2Bytes reads a whole file into a buffer
 * sized from its length, and Bytes2File replaces any existing file with the given bytes.
 */
using System;
using System.IO;
using SyreBex.Utils.Helpers;
using SyncCommunicateService.Client;

namespace SyreBex.Global
{
    public class FileBinaryConvertHelper
    {
        //文件转二进制数组
        public static byte[] File2Bytes(string path)
        {
            if (!File.Exists(path))
            {
                // A missing file yields an empty array rather than an exception, so callers cannot
                // tell it apart from an empty file.
                return new byte[0];
            }
            //Open路径下的文件，然后获取它的大小设置为buffer的大小，然后放入buffer中
            FileInfo fi = new FileInfo(path);
            byte[] buff = new byte[fi.Length];
            FileStream fs = fi.OpenRead();
            fs.Read(buff, 0, Convert.ToInt32(fs.Length));
            fs.Close();
            return buff;

        }

        //二进制数组转文件
        public static void Bytes2File(byte[] buff, string savepath)
        {
            if (File.Exists(savepath))
            {
                // The delete is needed because FileMode.CreateNew below throws an IOException if
                // the file already exists.
                File.Delete(savepath);
            }
            FileStream fs = new FileStream(savepath, FileMode.CreateNew);
            BinaryWriter w = new BinaryWriter(fs);
            w.Write(buff, 0, buff.Length);
            w.Close();
            fs.Close();
        }

       

    }
}
