/*
 * Account details read from the user info response; all three fields are plain strings.
 */
namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 帐号信息接口(GOpen.User.getInfo)的应答：昵称、头像、帐号品牌
    /// </summary>
    public class GOpenUser
    {
        public string displayName { get; set; }

        public string headPictureURL { get; set; }

        public string accountBrand { get; set; }
    }
}
