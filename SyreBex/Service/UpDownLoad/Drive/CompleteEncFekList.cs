namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// 加密后的文件密钥：IV 和 encFek 为十六进制，keyType 为用户密钥类型
    /// </summary>
    public class CompleteEncFekList
    {
        public string IV;
        public string encFek;
        public string fekEncType;
        public int keyType;
        public string keyUuid;
    }
}
