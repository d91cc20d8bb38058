/*
 * Holds one agreement entry for the agree-prompt dialog as a type string and its text, both set by
 * the constructor; the plain setters raise no change notification.
 */
namespace SyreBex.Model
{
    /// <summary>
    /// 同意协议弹框中的协议info
    /// </summary>
    public class AgreeMsgInfoModel
    {
        private string msgType;

        public string MsgType
        {
            get { return msgType; }
            set { msgType = value; }
        }

        private string msgInfo;

        public string MsgInfo
        {
            get { return msgInfo; }
            set { msgInfo = value; }
        }

        public AgreeMsgInfoModel(string msgType,string msgInfo)
        {
            this.msgType = msgType;
            this.msgInfo = msgInfo;
        }
    }
}
