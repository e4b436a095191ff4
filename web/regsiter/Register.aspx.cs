/*
 * Runs a registration page. On first load it asks the register client for the current state, then
 * either shows that state's message or moves to the completion page. On submit it first saves an
 * administrator account locally, then registers the site with the server, and deletes that account
 * again if server registration fails. Both handlers use the two client fields, which each page
 * instance creates afresh. GetMAC returns a '|'-separated string whose first part is the IP
 * address and whose second part is the MAC.
 */
using RecordDataService;
using System;
namespace Project25175
{
    public partial class Register : System.Web.UI.Page
    {
        regsiter.ClientFunction sf = new regsiter.ClientFunction();
        regsiter.RegisterClient registerclient = new regsiter.RegisterClient("A007");
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                CheckDefault();
            }
        }

        protected void CheckDefault()
        {
            string strMessage = string.Empty;
            string sMAC = sf.GetMAC();
            sMAC.Split('|');

            // CheckState fills strMessage by ref. A result of 2 pops that message, 3 jumps to
            // RegisterComplete.aspx, and any other value leaves the form showing.
            int iCheck = registerclient.CheckState(ref strMessage);

            if (iCheck == 2)
            {
                StaticOper.MessagePop(this, strMessage);
            }
            else if (iCheck == 3)
            {
                Server.Transfer("RegisterComplete.aspx", true);
            }
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            string strMessage = "";
            string strState = string.Empty;
            // The state is checked again on submit, so an already completed registration skips all
            // saving.
            if (registerclient.CheckState(ref strState) == 3)
            {
                Server.Transfer("RegisterComplete.aspx", true);
                return;
            }

            // A true result ends the submission silently, with no message from this page.
            if (registerclient.CheckKeyOnline(ref strMessage))
            {
                return;
            }

            bool bctd = true;
            string strMac = sf.GetMAC();
            if (string.IsNullOrEmpty(strMac))
            {
                StaticOper.MessagePop(this, "无法申请授权！");
                return;
            }

            string sserverip = Request.Url.Host.ToString(); ;
            string[] sMACs = strMac.Split('|');
            string mac = sMACs[1];
            string ipaddress = sMACs[0];

            string custname = TxtCustName.Text.ToString();
            string webserverip = sserverip;
            string contacts = TxtContacts.Text.ToString();
            string qq = TxtQQ.Text.ToString();//客户QQ
            string tel = TxtTelePhone.Text.ToString();
            string email = TxtEmail.Text.ToString();
            string keyid = "";


            // InputText is passed a maximum length for each field: 100 for most and 50 for the
            // user name.
            string txtNewAnswer = PageValidate.InputText(this.txtNewAnswer.Text.Trim(), 100);
            string txtNewQuestion = PageValidate.InputText(this.txtNewQuestion.Text.Trim(), 100);
            string t_user = PageValidate.InputText(this.txtt_user.Text.Trim(), 50);
            string t_pass = PageValidate.InputText(this.txtt_pass.Text.Trim(), 100);
            string t_tel = PageValidate.InputText(this.TxtTelePhone.Text.Trim(), 100);

            //用户名保存
            Admin_Service adminRsment = new Admin_Service();
            if (adminRsment.isExistUserName(t_user))
            {
                StaticOper.MessagePop(this, "用户名已存在，请重新填写！");
                return;
            }
            else if (!adminRsment.Insert(t_user, t_pass, txtNewAnswer, txtNewQuestion, t_tel, "系统管理员", string.Empty, true, true, System.DateTime.Now))
            {
                StaticOper.MessagePop(this, "保存账号失败！");
                return;
            }

            // The account already exists at this point, which is why the failure branch below
            // removes it. RegisterServer reports its reason through strMessage.
            bctd = registerclient.RegisterServer(mac, ipaddress, custname, webserverip, contacts, qq, tel, email, ref strMessage);
            if (bctd)
            {
                Server.Transfer("RegisterComplete.aspx", true);
            }
            else
            {
                //失败数据回滚
                adminRsment.DeleteUser(t_user);
                StaticOper.MessagePop(this, strMessage);
            }
        }

    }
}
