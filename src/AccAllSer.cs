/*
 * A WCF service keeps named values per session in SQL Server through stored procedures, and can
 * turn one stored value back into a customer record. The read and write methods each open their
 * own connection from the shared DbAcc instance's connection string, call a procedure and map its
 * output parameters or rows into CookieItemModel objects. GetCookieCustomerInfoValueStr runs
 * GetCookieItemValue, then password-based Rijndael decryption, then XML deserialization to get a
 * user id, and then loads one CustomerInfo row. Failures are written to the console and returned
 * as null or -1 rather than thrown. The file also holds a data-contract user type and a LINQ to
 * SQL entity for dbo.ScheduleTask that raises change notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Text;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using Acc4Service.Core.Domain.Customers;
using Kendo.Mvc;
using Kendo.Mvc.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

using System.Data.SqlClient;


namespace AccAllService
{
    /// <summary>
    /// InstanceContextMode.Single means one service object handles every call, so the c2db field is
    /// shared by concurrent requests. Each method keeps its connection, command and results in
    /// locals. Allowed compatibility lets the service run with or without ASP.NET compatibility
    /// mode turned on.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class CookieManagmentService : ICookieManagmentService
    {
        /// <summary>
        /// This shared helper supplies the connection string through connStr() and the DataTable
        /// query used in GetCookieCustomerInfoValueStr.
        /// </summary>
        private protected DbAcc c2db = new DbAcc();

        /// <summary>
        /// Reads one named value for one session through dbo.GetValueFromCookieManager and returns
        /// name, value and expiry in a new model. The method returns null when the procedure's find
        /// flag is anything other than 1, and also when any step throws. Callers therefore cannot
        /// tell a missing item from a database or conversion failure.
        /// </summary>
        public Models.CookieItemModel GetCookieItemValue(Models.CookieManagementModel cmgm)
        {
            Models.CookieItemModel o_CookieItemModel = new Models.CookieItemModel();
            SqlParameter param1 = new SqlParameter
            {
                ParameterName = "@BR_SESION",
                Value = cmgm.CurrenthttpSession,
                DbType = DbType.String
            };
            SqlParameter param2 = new SqlParameter
            {
                ParameterName = "@BR_COOKIENAME",
                Value = cmgm.SessionItemName,
                DbType = DbType.String
            };
            // Size -1 maps the output to nvarchar(max), so a long stored value comes back whole
            // and is not cut to a default length.
            SqlParameter param3 = new SqlParameter
            {
                ParameterName = "@retValue",
                Direction = ParameterDirection.Output,
                DbType = DbType.String,
                Size = -1
            };
            SqlParameter param4 = new SqlParameter
            {
                ParameterName = "@retDateExpire",
                Direction = ParameterDirection.Output,
                DbType = DbType.DateTime2
            };
            // The procedure reports through this flag whether the session/name pair exists. Only
            // the value 1 is treated as found below.
            SqlParameter param5 = new SqlParameter
            {
                ParameterName = "@retFindValue",
                Direction = ParameterDirection.Output,
                DbType = DbType.Int32,
            };

            SqlConnection myConnection;  //Create connection to DB
            String procString = "dbo.GetValueFromCookieManager"; //Call to stored procedure
            // The using blocks dispose the command and connection on every exit, including the
            // early return inside the catch.
            using (myConnection = new SqlConnection(c2db.connStr()))
            using (SqlCommand sqlCmd = new SqlCommand(procString, myConnection))

            {
                try
                {
                    myConnection.Open();
                    // The command gets the same number of seconds as the connection's open
                    // timeout, not the default command timeout.
                    sqlCmd.CommandTimeout = sqlCmd.Connection.ConnectionTimeout;
                    sqlCmd.CommandType = CommandType.StoredProcedure;
                    sqlCmd.Parameters.Add(param1);
                    sqlCmd.Parameters.Add(param2);
                    sqlCmd.Parameters.Add(param3);
                    sqlCmd.Parameters.Add(param4);
                    sqlCmd.Parameters.Add(param5);
                    // Output parameter values are only available after the procedure has finished
                    // running.
                    sqlCmd.ExecuteNonQuery();
                    // The flag comes back as object. A DBNull turns into "" through ToString,
                    // int.Parse throws on it, and the catch then makes the whole call return null.
                    if (int.Parse(sqlCmd.Parameters["@retFindValue"].Value.ToString()) == 1)
                    {
                        o_CookieItemModel.SessionItemName = cmgm.SessionItemName;
                        o_CookieItemModel.SessionItemValue =
                            sqlCmd.Parameters["@retValue"].Value.ToString();
                        // The direct cast needs a real DateTime. A NULL expiry from the procedure
                        // throws InvalidCastException, so a found item without an expiry is
                        // reported as null.
                        o_CookieItemModel.SessionItemExpire =
                            (DateTime) sqlCmd.Parameters["@retDateExpire"].Value;
                    }
                    else
                    {
                        // Not found is returned as null, which is the same result the catch below
                        // gives on a failure.
                        o_CookieItemModel = null;
                    }
                    myConnection.Close();
                }
                catch (Exception ex)
                {
                    // The type and message of the failure go only to the console. The caller
                    // receives null without an exception.
                    Console.WriteLine("Lock Exception Type: {0}", ex.GetType());
                    Console.WriteLine("Lock  Message: {0}", ex.Message);
                    return null;
                }
            }


            return o_CookieItemModel;
        }

        /// <summary>
        /// Runs the same procedure call as GetCookieItemValue but returns only the value text. It
        /// returns "" when the flag is not 1 and null when anything throws, so unlike the model
        /// version this method keeps not-found apart from failure. A value that is stored as empty
        /// text also comes back as "".
        /// </summary>
        public string GetCookieItemValueStr(Models.CookieManagementModel cmgm)
        {
            // Stays "" unless the procedure reports a match. This default is how the method
            // signals not found.
            string ret = "";
            var o_CookieItemModel = new Models.CookieItemModel();
            SqlParameter param1 = new SqlParameter
            {
                ParameterName = "@BR_SESION",
                Value = cmgm.CurrenthttpSession,
                DbType = DbType.String
            };
            SqlParameter param2 = new SqlParameter
            {
                ParameterName = "@BR_COOKIENAME",
                Value = cmgm.SessionItemName,
                DbType = DbType.String
            };
            SqlParameter param3 = new SqlParameter
            {
                ParameterName = "@retValue",
                Direction = ParameterDirection.Output,
                DbType = DbType.String,
                Size = -1
            };
            SqlParameter param4 = new SqlParameter
            {
                ParameterName = "@retDateExpire",
                Direction = ParameterDirection.Output,
                DbType = DbType.DateTime2
            };
            SqlParameter param5 = new SqlParameter
            {
                ParameterName = "@retFindValue",
                Direction = ParameterDirection.Output,
                DbType = DbType.Int32,
            };

            SqlConnection myConnection;  //Create connection to DB
            String procString = "dbo.GetValueFromCookieManager"; //Call to stored procedure
            using (myConnection = new SqlConnection(c2db.connStr()))
            using (SqlCommand sqlCmd = new SqlCommand(procString, myConnection))

            {
                try
                {
                    myConnection.Open();
                    sqlCmd.CommandTimeout = sqlCmd.Connection.ConnectionTimeout;
                    sqlCmd.CommandType = CommandType.StoredProcedure;
                    sqlCmd.Parameters.Add(param1);
                    sqlCmd.Parameters.Add(param2);
                    sqlCmd.Parameters.Add(param3);
                    sqlCmd.Parameters.Add(param4);
                    sqlCmd.Parameters.Add(param5);
                    sqlCmd.ExecuteNonQuery();
                    // This is the same flag check as in GetCookieItemValue, and a DBNull flag or a
                    // NULL expiry here also ends in the catch.
                    if (int.Parse(sqlCmd.Parameters["@retFindValue"].Value.ToString()) == 1)
                    {
                        o_CookieItemModel.SessionItemName = cmgm.SessionItemName;
                        o_CookieItemModel.SessionItemValue =
                            sqlCmd.Parameters["@retValue"].Value.ToString();
                        o_CookieItemModel.SessionItemExpire =
                            (DateTime) sqlCmd.Parameters["@retDateExpire"].Value;
                        ret = o_CookieItemModel.SessionItemValue;
                    }
                    else
                    {
                        o_CookieItemModel = null;
                    }
                    myConnection.Close();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Lock Exception Type: {0}", ex.GetType());
                    Console.WriteLine("Lock  Message: {0}", ex.Message);
                    // Failure returns null here, while not found returns "".
                    return null;
                }
            }


            return ret;
        }
        /// <summary>
        /// Lists every stored name, value and expiry for one session through
        /// dbo.GetListValueFromCookieManager. The method reads the columns VarFullName, CoValValueN
        /// and CoValExpire by name. It returns null when there are no rows, when the table reports
        /// errors, or when anything throws, so it never returns an empty list.
        /// </summary>
        public List<Models.CookieItemModel> GetListCookieItemValues(Models.CookieManagementModel cmgm)
        {
            var oCookieItemModel = new List<Models.CookieItemModel>();
            SqlParameter param1 = new SqlParameter
            {
                ParameterName = "@BR_SESION",
                Value = cmgm.CurrenthttpSession,
                DbType = DbType.String
            };

            // Rows are buffered here so that the reader and the connection can close before the
            // mapping loop runs.
            DataTable dtbl = new DataTable();
            SqlConnection myConnection;  //Create connection to DB
            String procString = "dbo.GetListValueFromCookieManager"; //Call to stored procedure
            using (myConnection = new SqlConnection(c2db.connStr()))
            using (SqlCommand sqlCmd = new SqlCommand(procString, myConnection))

            {
                try
                {
                    myConnection.Open();
                    sqlCmd.CommandTimeout = sqlCmd.Connection.ConnectionTimeout;
                    sqlCmd.CommandType = CommandType.StoredProcedure;
                    sqlCmd.Parameters.Add(param1);
                    using (SqlDataReader dr = sqlCmd.ExecuteReader())
                    {
                        // With no rows the table stays empty and has no columns, and the count
                        // check after the reader closes catches that case.
                        if (dr.HasRows)
                        {
                            dtbl.Load(dr);
                        }
                        // The reader is closed only if it is still open, because Load may already
                        // have closed it.
                        if (dr.IsClosed == false)
                        {
                            dr.Close();
                        }
                    }
                    myConnection.Close();
                    // This check turns both an empty result and a table flagged with row errors
                    // into null.
                    if (dtbl.Rows.Count <= 0 || dtbl.HasErrors == true)
                    {
                        dtbl.Dispose();
                        return null;
                    }

                    foreach (DataRow dr2 in dtbl.Rows)
                    {
                        var o_CookieItemModel = new Models.CookieItemModel();
                        o_CookieItemModel.SessionItemName = dr2["VarFullName"].ToString();
                        o_CookieItemModel.SessionItemValue = dr2["CoValValueN"].ToString();
                        // A NULL in CoValExpire makes this cast throw, and one bad row turns the
                        // whole list into null.
                        o_CookieItemModel.SessionItemExpire = (DateTime)dr2["CoValExpire"];
                        oCookieItemModel.Add(o_CookieItemModel);
                    }
                    dtbl.Dispose();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Lock Exception Type: {0}", ex.GetType());
                    Console.WriteLine("Lock  Message: {0}", ex.Message);
                    return null;
                }
            }
            return oCookieItemModel;
        }
        /// <summary>
        /// Maps a session's stored item to a customer in these steps: fetch the item, decrypt and
        /// deserialize it into text, check the expiry, parse a user id, then load exactly one
        /// CustomerInfo row. Any failed step returns null. That includes an item that is missing or
        /// that cannot be decrypted, an expired item, text that is not an integer, zero or several
        /// matching rows, and a column that will not parse.
        /// </summary>
        public Acc4Service.Core.Domain.Customers.CustomerInfo GetCookieCustomerInfoValueStr(Models.CookieManagementModel cmgm)
        {
            int userID;
            var cstm = new Acc4Service.Core.Domain.Customers.CustomerInfo();
            try
            {
                // GetCookieItemValue already returns null both for a missing item and for a
                // database failure.
                Models.CookieItemModel CookieItemModel = GetCookieItemValue(cmgm);
                if (CookieItemModel == null) return null;

                // The stored value must be Base64 text that Decrypt(string, string) can reverse
                // with this password. The result must be XML with a string root for
                // DeSerializeAnObject. A Base64, decryption or XML error throws and is caught
                // below, so the method returns null.
                string simple = DeSerializeAnObject(Decrypt(CookieItemModel.SessionItemValue, "PLACEHOLDER_COOKIE_PASSWORD"), typeof(string)) as string;
                if (simple == null) return null;
                // The caller's SessionItemExpire acts as the current time. For example, a caller
                // time of 10:00 against a stored expiry of 09:30 gives 10:00 > 09:30 and returns
                // null. A stored expiry of 11:00 lets the lookup go on, and equal times also go
                // on.
                if (cmgm.SessionItemExpire > CookieItemModel.SessionItemExpire) return null;

                // Text such as "42" gives 42. Text that is not an integer throws FormatException,
                // which is caught and returns null.
                userID = int.Parse(simple);
                int recordsTotal;
                // The id is put into the query as its integer text. The helper fills recordsTotal
                // through its out parameter.
                DataTable dtbl = c2db.ExecuteAccStoredProcedureGetDataTableValue("SELECT id, UserNationalCode, Gender, FirstName, LastName, DateOfBirthDay, DateOfBirthMonth, DateOfBirthYear, UserTahsilat, StateProvinceName, CityName, StreetAddress, StreetAddress2, ZipPostalCode, Phone, CellPhone, Fax,Active, Deleted, UserEducationlevel FROM CustomerInfo WHERE  (id = " +
                                         userID.ToString() + ") ", out recordsTotal);
                if (dtbl.Rows.Count <= 0 || dtbl.HasErrors == true)
                {
                    dtbl.Dispose();
                    return null;
                }

                // More than one row with the same id is treated as no answer, rather than picking
                // one of them.
                if (dtbl.Rows.Count > 1)
                {
                    dtbl.Dispose();
                    return null;
                }

                // After the two checks above this loop runs exactly once. Only nine of the
                // selected columns are copied, and the other properties keep whatever a new
                // CustomerInfo holds. Gender and Active go through bool.Parse, which accepts the
                // "True"/"False" text of a bit column. A NULL in any parsed column gives "" and
                // throws, and the method returns null.
                foreach (DataRow dr in dtbl.Rows)
                {
                    cstm.Id = int.Parse(dr["id"].ToString());
                    cstm.FirstName = dr["FirstName"].ToString();
                    cstm.LastName = dr["LastName"].ToString();
                    cstm.Gender = bool.Parse(dr["Gender"].ToString());
                    cstm.DateOfBirthDay = int.Parse(dr["DateOfBirthDay"].ToString());
                    cstm.DateOfBirthMonth = int.Parse(dr["DateOfBirthMonth"].ToString());
                    cstm.DateOfBirthYear = int.Parse(dr["DateOfBirthYear"].ToString());
                    cstm.Active = bool.Parse(dr["Active"].ToString());
                    cstm.CityName = dr["CityName"].ToString();
                }
                dtbl.Dispose();

            }
            catch (Exception ex)
            {
                Console.WriteLine("Lock Exception Type: {0}", ex.GetType());
                Console.WriteLine("Lock  Message: {0}", ex.Message);
                return null;
            }
            return cstm;
        }

        /// <summary>
        /// Writes one named value with its expiry for a session through
        /// dbo.UpdateValueOfCookieManager and returns the procedure's integer result. It returns -1
        /// when anything throws, including a NULL result that int.Parse cannot read. Any other
        /// meaning of the result comes from the procedure itself.
        /// </summary>
        public int SetCookieItemValue(Models.CookieManagementModel cmgm)
        {
            int returnresult = 0;
            // The item name is sent as @BR_COMPANY and the session as @BR_FINANCE. These are not
            // the parameter names that the read procedures use for the same values.
            SqlParameter param1 = new SqlParameter
            {
                ParameterName = "@BR_COMPANY",
                Value = cmgm.SessionItemName,
                DbType = DbType.String
            };
            SqlParameter param2 = new SqlParameter
            {
                ParameterName = "@BR_FINANCE",
                Value = cmgm.CurrenthttpSession,
                DbType = DbType.String
            };
            SqlParameter param3 = new SqlParameter
            {
                ParameterName = "@SetValueField",
                Value = cmgm.SessionItemValue,
                DbType = DbType.String
            };
            // The expiry is sent as DateTime2, matching the type the read procedures return
            // through @retDateExpire.
            SqlParameter param4 = new SqlParameter
            {
                ParameterName = "@SetValueDate",
                Value = cmgm.SessionItemExpire,
                DbType = DbType.DateTime2
            };
            SqlParameter param5 = new SqlParameter
            {
                ParameterName = "@retResultValue",
                Direction = ParameterDirection.Output,
                DbType = DbType.Int32
            };

            SqlConnection myConnection;  //Create connection to DB
            String procString = "dbo.UpdateValueOfCookieManager"; //Call to stored procedure
            using (myConnection = new SqlConnection(c2db.connStr()))
            using (SqlCommand sqlCmd = new SqlCommand(procString, myConnection))
            {
                try
                {
                    myConnection.Open();
                    sqlCmd.CommandTimeout = sqlCmd.Connection.ConnectionTimeout;
                    sqlCmd.CommandType = CommandType.StoredProcedure;
                    sqlCmd.Parameters.Add(param1);
                    sqlCmd.Parameters.Add(param2);
                    sqlCmd.Parameters.Add(param3);
                    sqlCmd.Parameters.Add(param4);
                    sqlCmd.Parameters.Add(param5);
                    sqlCmd.ExecuteNonQuery();
                    // The procedure must set this output. A DBNull becomes "" and makes int.Parse
                    // throw, which the catch turns into -1.
                    returnresult = int.Parse(sqlCmd.Parameters["@retResultValue"].Value.ToString());
                    myConnection.Close();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Lock Exception Type: {0}", ex.GetType());
                    Console.WriteLine("Lock  Message: {0}", ex.Message);
                    return -1;
                }
            }
            return returnresult;
        }
        #region XML Object - Serialization - DeSerialization
        /// <summary>
        /// Serializes an object to XML text with an XmlSerializer built for its runtime type. A
        /// StringWriter yields UTF-16 XML text, so the string "42" becomes a document whose root is
        /// &lt;string&gt;42&lt;/string&gt;. A null argument throws at GetType. The method is the
        /// inverse of DeSerializeAnObject.
        /// </summary>
        private protected static string SerializeAnObject(object AnObject)
        {
            var xs = new XmlSerializer(AnObject.GetType());
            var writer = new StringWriter();
            xs.Serialize(writer, AnObject);
            return writer.ToString();
        }

        /// <summary>
        /// Parses XML text into an instance of ObjectType. The document's root element must match
        /// that type, which means a string root when the type is typeof(string). Malformed XML or a
        /// root that does not match throws InvalidOperationException to the caller. The finally
        /// block closes both readers even when deserialization fails.
        /// </summary>
        private protected static object DeSerializeAnObject(string XmlOfAnObject, Type ObjectType)
        {
            var strReader = new StringReader(XmlOfAnObject);
            var xs = new XmlSerializer(ObjectType);
            var xmlReader = new XmlTextReader(strReader);
            // Any document that carries a DOCTYPE is rejected with an exception instead of being
            // processed.
            xmlReader.DtdProcessing = DtdProcessing.Prohibit;
            try
            {
                return xs.Deserialize(xmlReader);
            }
            finally
            {
                xmlReader.Close();
                strReader.Close();
            }
        }
        #endregion

        #region Encryption/Decryption

        /// <summary>
        /// Core encryption used by every byte and string overload. Rijndael.Create uses a 128-bit
        /// block with CBC and PKCS7 padding by default, and the 32-byte key selects 256-bit keys.
        /// Closing the CryptoStream writes the final padded block. ToArray still works on the
        /// closed MemoryStream. The output length is the next multiple of 16 above the input
        /// length, so 10 bytes give 16 and 16 bytes give 32.
        /// </summary>
        private protected static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
            var ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            var cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearData, 0, clearData.Length);
            cs.Close();
            return ms.ToArray();
        }

        /// <summary>
        /// Encrypts text as UTF-16, using two bytes per character, and returns Base64. The key and
        /// IV come from one PasswordDeriveBytes with the password and the shared salt: the first 32
        /// bytes are the key and the next 16 the IV. Decrypt(string, string) must draw them in that
        /// same order. For example, "42" gives 4 bytes, then 16 encrypted bytes, then 24 Base64
        /// characters.
        /// </summary>
        private protected static string Encrypt(string clearText, string Password)
        {
            byte[] clearBytes =
              System.Text.Encoding.Unicode.GetBytes(clearText);
            var pdb = new PasswordDeriveBytes(Password,
              new byte[] {0x00, 0x01, 0x02, 0x03, 0x04, 0x05,
                0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c});
            return Convert.ToBase64String(Encrypt(clearBytes,
              pdb.GetBytes(32), pdb.GetBytes(16)));
        }

        /// <summary>
        /// This is the same key derivation as the string overload, without the UTF-16 and Base64
        /// steps.
        /// </summary>
        private protected static byte[] Encrypt(byte[] clearData, string Password)
        {
            var pdb = new PasswordDeriveBytes(Password,
              new byte[] {0x00, 0x01, 0x02, 0x03, 0x04, 0x05,
                0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c});
            return Encrypt(clearData, pdb.GetBytes(32), pdb.GetBytes(16));
        }


        /// <summary>
        /// Encrypts a file to a new or overwritten file in 4096-byte chunks with the same key
        /// derivation. The last read returns 0, writes nothing and ends the loop. Closing cs writes
        /// the final padded block and also closes fsOut.
        /// </summary>
        private protected static void Encrypt(string fileIn,

                    string fileOut, string Password)
        {
            var fsIn = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
            var fsOut = new FileStream(fileOut, FileMode.Create,
                                FileAccess.Write);
            var pdb = new PasswordDeriveBytes(Password,
              new byte[] {0x00, 0x01, 0x02, 0x03, 0x04, 0x05,
                0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c});
            Rijndael alg = Rijndael.Create();
            alg.Key = pdb.GetBytes(32);
            alg.IV = pdb.GetBytes(16);
            var cs = new CryptoStream(fsOut,   alg.CreateEncryptor(), CryptoStreamMode.Write);
            int bufferLen = 4096;
            var buffer = new byte[bufferLen];
            int bytesRead;
            do
            {
                bytesRead = fsIn.Read(buffer, 0, bufferLen);
                cs.Write(buffer, 0, bytesRead);
            } while (bytesRead != 0);
            cs.Close();
            fsIn.Close();
        }

        /// <summary>
        /// Mirror of the core Encrypt, using the decryptor. Close processes the final block and
        /// strips the padding, so a padding error from a wrong password or altered data surfaces at
        /// Close.
        /// </summary>
        private protected static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            var ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            var cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            cs.Close();
            return ms.ToArray();
        }

        /// <summary>
        /// Reverses Encrypt(string, string): it decodes the Base64 (FormatException if the text is
        /// not Base64), derives the key and IV in the same order, decrypts, and reads the bytes as
        /// UTF-16 text. This is the path that GetCookieCustomerInfoValueStr uses.
        /// </summary>
        private protected static string Decrypt(string cipherText, string Password)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            var pdb = new PasswordDeriveBytes(Password,
              new byte[] {0x00, 0x01, 0x02, 0x03, 0x04, 0x05,
                0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c});
            byte[] decryptedData = Decrypt(cipherBytes,
              pdb.GetBytes(32), pdb.GetBytes(16));
            return System.Text.Encoding.Unicode.GetString(decryptedData);
        }

        /// <summary>
        /// This is the byte counterpart of the string Decrypt, with the same derivation and no
        /// Base64 or text step.
        /// </summary>
        private protected static byte[] Decrypt(byte[] cipherData, string Password)
        {
            var pdb = new PasswordDeriveBytes(Password,
              new byte[] {0x00, 0x01, 0x02, 0x03, 0x04, 0x05,
                0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c});
            return Decrypt(cipherData, pdb.GetBytes(32), pdb.GetBytes(16));
        }

        /// <summary>
        /// Decrypts a file in 4096-byte chunks. The finally block closes the input file whether or
        /// not decryption succeeds.
        /// </summary>
        private protected static void Decrypt(string fileIn,
                        string fileOut, string Password)
        {
            var fsIn = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
            var fsOut = new FileStream(fileOut, FileMode.Create,
                                FileAccess.Write);

            var pdb = new PasswordDeriveBytes(Password,
              new byte[] {0x00, 0x01, 0x02, 0x03, 0x04, 0x05,
                0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c});
            Rijndael alg = Rijndael.Create();

            alg.Key = pdb.GetBytes(32);
            alg.IV = pdb.GetBytes(16);

            var cs = new CryptoStream(fsOut, alg.CreateDecryptor(), CryptoStreamMode.Write);

            int bufferLen = 4096;
            var buffer = new byte[bufferLen];
            int bytesRead;

            try
            {
                do
                {

                    bytesRead = fsIn.Read(buffer, 0, bufferLen);
                    cs.Write(buffer, 0, bytesRead);

                } while (bytesRead != 0);

                // Closing cs strips the padding from the final block and closes fsOut. A padding
                // error from a wrong password surfaces here.
                cs.Close();
            }
            finally
            {
                fsIn.Close();
            }
        }
        #endregion
    }

    /// <summary>
    /// WCF data contract for user details. The DataContractSerializer includes only the members
    /// marked DataMember, so the four id properties above Email are left out of service messages.
    /// Serializable covers serializers that work on all fields instead.
    /// </summary>
    [Serializable, DataContract]
    public class AccUserInfo
    {
        /// <summary>
        /// This property is not a DataMember, so WCF does not transmit it and it arrives at its
        /// default value.
        /// </summary>
        public Int64 CustomerInfoId { get; set; }
        public Int64 CustomeroId { get; set; }
        public System.Guid CustomerGuid { get; set; }
        public Int64 RegisterOnIdHolder { get; set; }

        [DataMember()]
        public string Email { get; set; }

        [DataMember()]
        public string EmailToRevalidate { get; set; }


        /// <summary>
        /// Gender is an int here, while GetCookieCustomerInfoValueStr assigns CustomerInfo.Gender
        /// from bool.Parse, so copying between the two needs a conversion.
        /// </summary>
        [DataMember()]
        public int Gender { get; set; }

        [DataMember()]
        public string FirstName { get; set; }

        [DataMember()]
        public string LastName { get; set; }

        [DataMember()]
        public int DateOfBirthDay { get; set; }

        [DataMember()]
        public int DateOfBirthMonth { get; set; }

        [DataMember()]
        public int DateOfBirthYear { get; set; }

        [DataMember()]
        public string Username { get; set; }

        [DataMember()]
        public string Password { get; set; }

        [DataMember()]
        public int UserTahsilat { get; set; }

        [DataMember()]
        public string StateProvinceName { get; set; }

        [DataMember()]
        public string CityName { get; set; }

        [DataMember()]
        public string StreetAddress { get; set; }

        [DataMember()]
        public string StreetAddress2 { get; set; }

        [DataMember()]
        public string ZipPostalCode { get; set; }

        [DataMember()]
        public string Phone { get; set; }

        [DataMember()]
        public string CellPhone { get; set; }
        [DataMember()]
        public string Fax { get; set; }



    }
    [global::System.Data.Linq.Mapping.TableAttribute(Name = "dbo.ScheduleTask")]
    public partial class ScheduleTask : INotifyPropertyChanging, INotifyPropertyChanged
    {

        /// <summary>
        /// One shared args object with an empty property name is sent with every PropertyChanging
        /// event, so handlers cannot learn from the args which property is changing.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);

        /// <summary>
        /// Each column's Storage names its backing field, and LINQ to SQL loads values straight
        /// into these fields. Loading rows therefore does not run the setters or raise change
        /// events.
        /// </summary>
        private int _Id;

        private string _Name;

        private int _Seconds;

        private string _Type;

        private bool _Enabled;

        private bool _StopOnError;

        private string _LeasedByMachineName;

        /// <summary>
        /// The DateTime columns that allow NULL use Nullable fields. The other columns are declared
        /// NOT NULL.
        /// </summary>
        private System.Nullable<System.DateTime> _LeasedUntilUtc;

        private System.Nullable<System.DateTime> _LastStartUtc;

        private System.Nullable<System.DateTime> _LastEndUtc;

        private System.Nullable<System.DateTime> _LastSuccessUtc;

        #region Extensibility Method Definitions
        /// <summary>
        /// These hooks are partial methods. If no part of the class gives one a body, calling it
        /// does nothing and its argument is not evaluated.
        /// </summary>
        partial void OnCreated();
        partial void OnIdChanging(int value);
        partial void OnIdChanged();
        partial void OnNameChanging(string value);
        partial void OnNameChanged();
        partial void OnSecondsChanging(int value);
        partial void OnSecondsChanged();
        partial void OnTypeChanging(string value);
        partial void OnTypeChanged();
        partial void OnEnabledChanging(bool value);
        partial void OnEnabledChanged();
        partial void OnStopOnErrorChanging(bool value);
        partial void OnStopOnErrorChanged();
        partial void OnLeasedByMachineNameChanging(string value);
        partial void OnLeasedByMachineNameChanged();
        partial void OnLeasedUntilUtcChanging(System.Nullable<System.DateTime> value);
        partial void OnLeasedUntilUtcChanged();
        partial void OnLastStartUtcChanging(System.Nullable<System.DateTime> value);
        partial void OnLastStartUtcChanged();
        partial void OnLastEndUtcChanging(System.Nullable<System.DateTime> value);
        partial void OnLastEndUtcChanged();
        partial void OnLastSuccessUtcChanging(System.Nullable<System.DateTime> value);
        partial void OnLastSuccessUtcChanged();
        #endregion

        /// <summary>
        /// OnCreated runs once at construction and is the only hook that does not concern a
        /// property.
        /// </summary>
        public ScheduleTask()
        {
            OnCreated();
        }

        /// <summary>
        /// The database generates the identity. AutoSync.OnInsert copies the new value back into Id
        /// after an insert, so the value assigned before inserting is replaced.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Id", AutoSync = global::System.Data.Linq.Mapping.AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                // Every setter follows the same order. An equal value returns with no hooks or
                // events. Otherwise it calls the Changing hook with the new value, raises
                // PropertyChanging while the old value is still stored, assigns, raises
                // PropertyChanged, and finally calls the Changed hook. LINQ to SQL change tracking
                // depends on the Changing event coming before the assignment.
                if ((this._Id != value))
                {
                    this.OnIdChanging(value);
                    this.SendPropertyChanging();
                    this._Id = value;
                    this.SendPropertyChanged("Id");
                    this.OnIdChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Name", DbType = "NVarChar(MAX) NOT NULL", CanBeNull = false)]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                // String != compares text, so assigning equal text held in a different instance
                // raises nothing.
                if ((this._Name != value))
                {
                    this.OnNameChanging(value);
                    this.SendPropertyChanging();
                    this._Name = value;
                    this.SendPropertyChanged("Name");
                    this.OnNameChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Seconds", DbType = "Int NOT NULL")]
        public int Seconds
        {
            get
            {
                return this._Seconds;
            }
            set
            {
                // A Seconds value that has not changed raises no events, just as in the other
                // setters.
                if ((this._Seconds != value))
                {
                    this.OnSecondsChanging(value);
                    this.SendPropertyChanging();
                    this._Seconds = value;
                    this.SendPropertyChanged("Seconds");
                    this.OnSecondsChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Type", DbType = "NVarChar(MAX) NOT NULL", CanBeNull = false)]
        public string Type
        {
            get
            {
                return this._Type;
            }
            set
            {
                if ((this._Type != value))
                {
                    this.OnTypeChanging(value);
                    this.SendPropertyChanging();
                    this._Type = value;
                    this.SendPropertyChanged("Type");
                    this.OnTypeChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Enabled", DbType = "Bit NOT NULL")]
        public bool Enabled
        {
            get
            {
                return this._Enabled;
            }
            set
            {
                // For a bool, only a real flip from true to false or back raises the events.
                if ((this._Enabled != value))
                {
                    this.OnEnabledChanging(value);
                    this.SendPropertyChanging();
                    this._Enabled = value;
                    this.SendPropertyChanged("Enabled");
                    this.OnEnabledChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_StopOnError", DbType = "Bit NOT NULL")]
        public bool StopOnError
        {
            get
            {
                return this._StopOnError;
            }
            set
            {
                if ((this._StopOnError != value))
                {
                    this.OnStopOnErrorChanging(value);
                    this.SendPropertyChanging();
                    this._StopOnError = value;
                    this.SendPropertyChanged("StopOnError");
                    this.OnStopOnErrorChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_LeasedByMachineName", DbType = "NVarChar(MAX)")]
        public string LeasedByMachineName
        {
            get
            {
                return this._LeasedByMachineName;
            }
            set
            {
                // Going from null to a name, or from a name to null, counts as a change. Null to
                // null does not.
                if ((this._LeasedByMachineName != value))
                {
                    this.OnLeasedByMachineNameChanging(value);
                    this.SendPropertyChanging();
                    this._LeasedByMachineName = value;
                    this.SendPropertyChanged("LeasedByMachineName");
                    this.OnLeasedByMachineNameChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_LeasedUntilUtc", DbType = "DateTime")]
        public System.Nullable<System.DateTime> LeasedUntilUtc
        {
            get
            {
                return this._LeasedUntilUtc;
            }
            set
            {
                // Nullable comparison treats null against a date as a change and null against null
                // as equal, so clearing a field that is already null does nothing.
                if ((this._LeasedUntilUtc != value))
                {
                    this.OnLeasedUntilUtcChanging(value);
                    this.SendPropertyChanging();
                    this._LeasedUntilUtc = value;
                    this.SendPropertyChanged("LeasedUntilUtc");
                    this.OnLeasedUntilUtcChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_LastStartUtc", DbType = "DateTime")]
        public System.Nullable<System.DateTime> LastStartUtc
        {
            get
            {
                return this._LastStartUtc;
            }
            set
            {
                // This is the same lifted comparison as LeasedUntilUtc, so setting the same start
                // time twice raises events only the first time.
                if ((this._LastStartUtc != value))
                {
                    this.OnLastStartUtcChanging(value);
                    this.SendPropertyChanging();
                    this._LastStartUtc = value;
                    this.SendPropertyChanged("LastStartUtc");
                    this.OnLastStartUtcChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_LastEndUtc", DbType = "DateTime")]
        public System.Nullable<System.DateTime> LastEndUtc
        {
            get
            {
                return this._LastEndUtc;
            }
            set
            {
                if ((this._LastEndUtc != value))
                {
                    this.OnLastEndUtcChanging(value);
                    this.SendPropertyChanging();
                    this._LastEndUtc = value;
                    this.SendPropertyChanged("LastEndUtc");
                    this.OnLastEndUtcChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_LastSuccessUtc", DbType = "DateTime")]
        public System.Nullable<System.DateTime> LastSuccessUtc
        {
            get
            {
                return this._LastSuccessUtc;
            }
            set
            {
                // Like every setter here, this one raises notifications only after the equality
                // check.
                if ((this._LastSuccessUtc != value))
                {
                    this.OnLastSuccessUtcChanging(value);
                    this.SendPropertyChanging();
                    this._LastSuccessUtc = value;
                    this.SendPropertyChanged("LastSuccessUtc");
                    this.OnLastSuccessUtcChanged();
                }
            }
        }

        /// <summary>
        /// The setters raise this event before storing a value, always with the shared empty-name
        /// args.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// The setters raise this event after storing a value, with the property's name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void SendPropertyChanging()
        {
            // With no subscribers, the null check skips raising the event.
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        /// <summary>
        /// Each call creates new args that carry the property's name, unlike SendPropertyChanging.
        /// </summary>
        protected virtual void SendPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }






}
