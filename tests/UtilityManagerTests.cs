/*
 * Checks three helpers of the utility class. The first flattens JSON into a Key/Value DataTable.
 * The second round-trips a token under an activation code. The third is the update check, which
 * writes AutoUpgrade.bat when no status file exists but not when the file holds a time two hours
 * old.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace TellaRio.Tests
{
    public class UtilityManagerTests
    {
        private readonly UtilityManager utility = new UtilityManager();

        [Fact]
        public void JsonToTableFlattensNestedRows()
        {
            DataTable table = utility.JsonToTable("{\"StatusCode\":\"0\",\"rows\":[{\"a\":\"1\",\"inner\":[{\"b\":\"2\",\"deep\":[{\"c\":\"3\"}],\"obj\":{\"d\":\"4\",\"list\":[\"x\",\"y\"]}}]}]}");
            // Nested arrays and objects flatten to their leaf pairs in document order, and a
            // string array is joined with spaces, so x and y give list=x y. Container keys such as
            // rows, inner and obj give no row of their own.
            Assert.Equal(new[] { "StatusCode=0", "a=1", "b=2", "c=3", "d=4", "list=x y" },
                table.Rows.Cast<DataRow>().Select(row => row["Key"] + "=" + row["Value"]));

            // A repeated key is expected to give an empty table, not an exception.
            Assert.Empty(utility.JsonToTable("{\"a\":\"1\",\"a\":\"2\"}").Rows);
            // Spaces and line breaks between tokens must not change the flattened pairs.
            Assert.Equal(new[] { "StatusCode=0", "message=Approved", "list=x y" },
                utility.JsonToTable("{\"StatusCode\": \"0\",\r\n \"rows\": [{\"message\" : \"Approved\", \"inner\": [{\"obj\": {\"list\": [ \"x\", \"y\" ]}}]}]}").Rows.Cast<DataRow>().Select(row => row["Key"] + "=" + row["Value"]));
        }

        [Fact]
        public void TokenEncryptedUnderACodeComesBack()
        {
            string token = utility.EnCrypt("NEWCODE123456789", "0123456789abcdef");
            Assert.Equal("NEWCODE123456789", utility.gettoken(token, "0123456789abcdef"));
        }

        [Fact]
        public void UpdateCheckRunsOnlyWithoutARecentStatus()
        {
            string download = Path.Combine(Path.GetDirectoryName(typeof(UtilityManager).Assembly.Location), "JioMoney", "Download");
            string status = Path.Combine(download, "AutoUpgradestatus.exe");
            Directory.CreateDirectory(download);
            File.Delete("AutoUpgrade.bat");
            try
            {
                File.WriteAllText(status, "MID|TID|" + DateTime.Now.AddHours(-2));
                utility.updateCheck("M-1", "T 2");
                Assert.False(File.Exists("AutoUpgrade.bat"));

                File.Delete(status);
                File.Delete("Trace.log");
                utility.updateCheck("M-1", "T 2");
                // Characters other than letters and digits are dropped from the ids, so M-1
                // becomes MIDM1 and T 2 becomes TIDT2. The batch line runs the quoted updater and
                // then a second quoted command.
                Assert.Matches("^\"[^\"]*TellaRioUpdate\\.exe\" MIDM1 TIDT2 && \"[^\"]+\"$", File.ReadAllText("AutoUpgrade.bat"));
                // The same run is also expected to log error number 100 to Trace.log.
                Assert.Contains("Error No : 100 Source : JIO Money", File.ReadAllText("Trace.log"));
            }
            finally
            {
                // Deleting the parent of Download removes the whole folder tree the test created
                // next to the assembly.
                Directory.Delete(Path.Combine(download, ".."), true);
                File.Delete("AutoUpgrade.bat");
            }
        }
    }
}
