/*
 * Builds the database connection string by decrypting the appSettings value "password" with
 * defaultKey and putting "Password = ...;" in front of the ResourcesConnStr string.
 * getEncryptConnectionSql makes the hex ciphertext to store in that setting, using the same key.
 */
using System.Configuration;

namespace RecordDataService
{
    /// <summary>
    /// Config 的摘要说明
    /// </summary>
    public class Config
    {
        // placeholder key: replace with the deployment key
        public static readonly byte[] defaultKey = new byte[] { 
            0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 
            0x07, 0x08, 0x09, 0x0A, 0x0B, 
            0x0C, 0x0D, 0x0E, 0x0F, 0x10, 
            0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18 };
        public static string getConnectionString()
        {
            string password = EncryptString.Decrypt(ConfigurationManager.AppSettings["password"], defaultKey);
            string connection = ConfigurationManager.ConnectionStrings["ResourcesConnStr"].ToString();

            return string.Format("Password = {0};{1}", password, connection);
        }

        public static string getEncryptConnectionSql(string value)
        {
            return EncryptString.Encrypt(value, defaultKey);
        }
    }
}
