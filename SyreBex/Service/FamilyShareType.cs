namespace SyreBex.Service
{
    /// <summary>
    /// 家庭共享服务接口类别，FamilySharePCRequest 按它发起请求
    /// </summary>
    public enum FamilyShareType
    {
    }
}
