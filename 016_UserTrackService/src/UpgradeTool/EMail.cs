/*
 * Sends one HTML email describing a product installation to a fixed support mailbox over SMTP.
 * SendMail builds the subject from the region fields of the ProductInfo it receives and takes the
 * body from GetMessageContent. It reads the SMTP host and port from appSettings, with built-in
 * fallbacks. A failed delivery is reported as false rather than thrown. The class holds no state,
 * and every call builds its own message and client.
 */
using System;
using System.Text;
using System.Net.Mail;
using System.Net;
using System.Configuration;
using UserTrackService;

namespace UpgradeTool
{
    public class EMail
    {
        /// <summary>
        /// Returns true only when SmtpClient.Send completes. The substring work, config parsing and
        /// message setup all run before the try block, so a failure in them propagates to the
        /// caller instead of yielding false.
        /// </summary>
        public static bool SendMail(ProductInfo productInfo)
        {
            MailAddress mailFrom = new MailAddress("sender@mail.example", "畅言多媒体教学系统");
            MailMessage msgMail = new MailMessage();
            // Each region value is cut at its first '|'. IndexOf gives the length to keep, and a
            // missing '|' (-1) is mapped to length 0. For "Alpha|01" the result is "Alpha"; for
            // plain "Alpha" it is empty. Province, City and Village must be non-null here.
            string province = productInfo.Province.Substring(0, productInfo.Province.IndexOf('|') < 0 ? 0 : productInfo.Province.IndexOf('|'));
            string city = productInfo.City.Substring(0, productInfo.City.IndexOf('|') < 0 ? 0 : productInfo.City.IndexOf('|'));
            string village = productInfo.Village.Substring(0, productInfo.Village.IndexOf('|') < 0 ? 0 : productInfo.Village.IndexOf('|'));
            // An empty cut falls back to the whole stored value, so plain "Alpha" stays "Alpha". A
            // cut is empty when there is no '|' at all or when '|' is the first character.
            province = string.IsNullOrEmpty(province) ? productInfo.Province : province;
            city = string.IsNullOrEmpty(city) ? productInfo.City : city;
            village = string.IsNullOrEmpty(village) ? productInfo.Village : village;
            // The subject is the fixed prefix followed by the three cleaned names run together
            // with no separator.
            msgMail.Subject = string.Format("升级信息-{0}{1}{2}", province, city, village);
            msgMail.From = mailFrom;

            msgMail.To.Add(new MailAddress("support@mail.example", "畅言产品售后保障团队"));

            msgMail.Body = GetMessageContent(productInfo);
            msgMail.BodyEncoding = Encoding.UTF8;
            // The body is an HTML fragment, so this must stay true or recipients see raw tags.
            msgMail.IsBodyHtml = true;
            msgMail.Priority = MailPriority.Normal;
            SmtpClient myServer = new SmtpClient();
            // A missing SmtpHost or SmtpPort setting falls back to the literal. A SmtpPort value
            // that is not an integer makes int.Parse throw here, outside the try.
            myServer.Host = ConfigurationManager.AppSettings["SmtpHost"] ?? "smtp.mail.example";
            myServer.Port = int.Parse(ConfigurationManager.AppSettings["SmtpPort"] ?? "25");
            // UseDefaultCredentials is switched off before Credentials is assigned, because
            // setting it on SmtpClient replaces whatever credentials were assigned before.
            myServer.UseDefaultCredentials = false;
            myServer.Credentials = new NetworkCredential("<smtp-user>", "<smtp-password>");
            myServer.DeliveryMethod = SmtpDeliveryMethod.Network;
            try
            {
                myServer.Send(msgMail);
            }
            catch (Exception)
            {
                // Any send error is reduced to false, whether a connection, authentication or
                // recipient failure, so the caller cannot tell the causes apart.
                return false;
            }
            return true;
        }
        /// <summary>
        /// Builds the body as one HTML string: a notice paragraph, then a table whose header row
        /// spans both columns, then one label/value row per ProductInfo field. Values are inserted
        /// as stored. Province, City and Village therefore keep any text after '|' that the subject
        /// drops, and RegisterDate appears in the form ProductInfo produced.
        /// </summary>
        private static string GetMessageContent(ProductInfo productInfo)
        {
            string p = "<p style=\"font-size: 10pt\">以下内容为系统自动发送，请勿直接回复，谢谢。</p>"
                + "<table cellspacing=\"1\" cellpadding=\"3\" border=\"0\" bgcolor=\"000000\" style=\"font-size: 10pt;line-height: 15px;\">";
            p += "<div align=\"center\">";
            p += "<tr>";
            p += "<th bgcolor=\"999999\" colspan=2>" + "&nbsp;&nbsp;&nbsp;";
            p += "产品信息";
            p += "&nbsp;&nbsp;&nbsp;</th>";
            p += "</tr>";
            p += "<tr>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += "产品名称";
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += productInfo.ProductName;
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "</tr>";
            p += "<tr>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += "产品版本";
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += productInfo.ProductVersion;
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "</tr>";
            p += "<tr>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += "省份";
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += productInfo.Province;
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "</tr>";
            p += "<tr>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += "城市";
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += productInfo.City;
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "</tr>";
            p += "<tr>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += "区县";
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += productInfo.Village;
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "</tr>";
            p += "<tr>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += "学校";
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += productInfo.School;
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "</tr>";
            p += "<tr>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += "年级";
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += productInfo.Grade;
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "</tr>";
            p += "<tr>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += "班级";
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += productInfo.Class;
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "</tr>";
            p += "<tr>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += "注册时间";
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += productInfo.RegisterDate;
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "</tr>";
            p += "<tr>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += "客户端序列号";
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "<td bgcolor=\"dddddd\">" + "&nbsp;&nbsp;&nbsp;";
            p += productInfo.ClientSN;
            p += "&nbsp;&nbsp;&nbsp;</td>";
            p += "</tr>";
            p += "</table>";
            p += "</div>";
            return p;
        }
    }

}
