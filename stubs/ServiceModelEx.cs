// Stand-in: the helper that reads a data contract file, as the playout settings file is read.
namespace ServiceModelEx
{
    public static class DataContractReaderWriter
    {
        public static T ReadFile<T>(string strPath)
        {
            using (System.IO.FileStream stream = System.IO.File.OpenRead(strPath))
                return (T)new System.Runtime.Serialization.DataContractSerializer(typeof(T)).ReadObject(stream);
        }
    }
}
