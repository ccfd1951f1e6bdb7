/*
 * Loads scheme rules and saves user profiles in a PostgreSQL database through Npgsql. Every query
 * goes through MFDatabase.CreateCommand, which binds values by position as @p0, @p1, ... and
 * returns a command on an already open connection; each caller disposes the command, its
 * connection and any reader in using blocks. SchemeMaster and UserProfile use the connection
 * string given at construction. Scheme codes flow from a '|'-separated string through
 * GetSchemeList and CreateProfileSchemesXML into SaveUserProfile, and profile order flows from
 * CreateProfileSeqXml into SaveUserProfileSequence.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;
using Npgsql;
using FT.GenericBL;

namespace FT.MutualFundBL
{
    public static class MFConfigManager
    {
        /// <summary>
        /// Stays null when the key is absent.
        /// </summary>
        public static readonly string MF_MW_TRANSACTIONTYPE_ALLOWED = ConfigurationManager.AppSettings["MF_MW_TRANSACTIONTYPE_ALLOWED"];
        public static readonly bool IS_RTA_PAYMENT_MODE_DIRECT_TRANSFER = Convert.ToBoolean(ConfigurationManager.AppSettings["IS_RTA_PAYMENT_MODE_DIRECT_TRANSFER"]);
    }

    internal static class MFDatabase
    {
        // A command on an open connection, with the values bound as @p0, @p1, ...
        internal static NpgsqlCommand CreateCommand(string strConString, string strSQL, params object[] oValues)
        {
            NpgsqlCommand oCmd = new NpgsqlCommand(strSQL, new NpgsqlConnection(strConString));
            // The i-th value becomes parameter p{i}, which the SQL text refers to as @p{i}.
            for (int i = 0; i < oValues.Length; i++)
                oCmd.Parameters.AddWithValue("p" + i, oValues[i]);
            // Callers get an open connection and must dispose it; the callers here wrap
            // oCmd.Connection in its own using.
            oCmd.Connection.Open();
            return oCmd;
        }
    }

    public class SchemeMaster
    {
        private readonly string strConString;

        public SchemeMaster(string strConString)
        {
            this.strConString = strConString;
        }

        public decimal MinPurchaseAmountNewInvestors { get; set; }
        public decimal MaxPurchaseAmount { get; set; }
        public decimal MinRedemptionUnits { get; set; }
        public decimal MaxRedeemUnits { get; set; }
        public string AMCSchemeCode { get; set; }
        public string RTACode { get; set; }
        public string OptionCode { get; set; }
        public bool NFO { get; set; }
        public bool TaxSaving { get; set; }
        public string PurchaseFlag { get; set; }
        public string RedeemFlag { get; set; }
        public string SIPFlag { get; set; }
        public string OptionName { get; set; }
        public string PurchaseCutOffTime { get; set; }
        public decimal MinPurchaseAmountExistingInvestors { get; set; }
        public string TransferInFlag { get; set; }
        public string TransferInFlagAMC { get; set; }

        // Fills the properties from the scheme row of that group, scheme and exchange; the status
        // is false when there is no such row.
        public GenericResponse GetSchemeDetails(string strSchemeCode, int iXPlazaGroupId, int iExchCode)
        {
            GenericResponse oResponse = new GenericResponse();
            // Argument order sets the names: the group id binds to @p0, the scheme code to @p1 and
            // the exchange code to @p2.
            using (NpgsqlCommand oCmd = MFDatabase.CreateCommand(strConString,
                "SELECT min_purchase_amount_new_investors, max_purchase_amount, min_redemption_units, max_redeem_units, amc_scheme_code, " +
                "rta_code, option_code, nfo, tax_saving, purchase_flag, redeem_flag, sip_flag, option_name, purchase_cut_off_time, " +
                "min_purchase_amount_existing_investors, transfer_in_flag, transfer_in_flag_amc FROM scheme_master " +
                "WHERE xplaza_group_id = @p0 AND scheme_code = @p1 AND exchange_code = @p2", iXPlazaGroupId, strSchemeCode, iExchCode))
            using (oCmd.Connection)
            using (NpgsqlDataReader oReader = oCmd.ExecuteReader())
            {
                // Only the first matching row is read; without one, the properties keep their
                // earlier values and the status stays false.
                if (oReader.Read())
                {
                    // Columns are read by position, so the ordinals must follow the SELECT list;
                    // GetDecimal and GetBoolean throw on a NULL column, while the as string reads
                    // turn NULL into null.
                    MinPurchaseAmountNewInvestors = oReader.GetDecimal(0);
                    MaxPurchaseAmount = oReader.GetDecimal(1);
                    MinRedemptionUnits = oReader.GetDecimal(2);
                    MaxRedeemUnits = oReader.GetDecimal(3);
                    AMCSchemeCode = oReader[4] as string;
                    RTACode = oReader[5] as string;
                    OptionCode = oReader[6] as string;
                    NFO = oReader.GetBoolean(7);
                    TaxSaving = oReader.GetBoolean(8);
                    PurchaseFlag = oReader[9] as string;
                    RedeemFlag = oReader[10] as string;
                    SIPFlag = oReader[11] as string;
                    OptionName = oReader[12] as string;
                    PurchaseCutOffTime = oReader[13] as string;
                    MinPurchaseAmountExistingInvestors = oReader.GetDecimal(14);
                    TransferInFlag = oReader[15] as string;
                    TransferInFlagAMC = oReader[16] as string;
                    oResponse.ResponseStatus = true;
                }
            }
            return oResponse;
        }
    }

    public class UserProfile
    {
        private readonly string strConString;

        public UserProfile(string strConString)
        {
            this.strConString = strConString;
        }

        // The scheme codes of a '|'-separated list, empty entries left out.
        public List<string> GetSchemeList(string strSchemesValue)
        {
            // For example "A||B|" gives A and B.
            return new List<string>(strSchemesValue.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
        }

        public string CreateProfileSchemesXML(List<string> lstScheme)
        {
            // For A and B this yields <Schemes><Scheme>A</Scheme><Scheme>B</Scheme></Schemes> on
            // one line; an empty list yields <Schemes />.
            return new XElement("Schemes", lstScheme.Select(s => new XElement("Scheme", s))).ToString(SaveOptions.DisableFormatting);
        }

        // Id -1 inserts a profile for the user; another id updates that profile of the user. The
        // status is true only when a row was written.
        public GenericResponse SaveUserProfile(int iUserId, string strProfName, char cDefaultFlag, char cSystemFlag, string strSchemesXML, int iProfId)
        {
            // Both statements get the same six bound values; only the update refers to @p5, which
            // picks the profile among the user's rows.
            string strSQL = iProfId == -1
                ? "INSERT INTO user_profile (user_id, profile_name, default_flag, system_flag, schemes_xml) VALUES (@p0, @p1, @p2, @p3, @p4)"
                : "UPDATE user_profile SET profile_name = @p1, default_flag = @p2, system_flag = @p3, schemes_xml = @p4 WHERE user_id = @p0 AND profile_id = @p5";
            using (NpgsqlCommand oCmd = MFDatabase.CreateCommand(strConString, strSQL, iUserId, strProfName, cDefaultFlag, cSystemFlag, strSchemesXML, iProfId))
            using (oCmd.Connection)
            {
                // An update whose user id and profile id match no row affects zero rows and so
                // reports false.
                return new GenericResponse { ResponseStatus = oCmd.ExecuteNonQuery() > 0 };
            }
        }

        // Sets the position of each profile of the user listed in the XML made by
        // MFCommonMethods.CreateProfileSeqXml.
        public void SaveUserProfileSequence(int iUserId, string strXML)
        {
            // XMLTABLE turns each Profile element into a row of its Id and Seq attributes; the
            // user_id filter keeps other users' profiles unchanged, and profiles not listed keep
            // their position.
            using (NpgsqlCommand oCmd = MFDatabase.CreateCommand(strConString,
                "UPDATE user_profile p SET position = x.seq FROM XMLTABLE('/Profiles/Profile' PASSING CAST(@p1 AS xml) " +
                "COLUMNS id int PATH '@Id', seq int PATH '@Seq') x WHERE p.user_id = @p0 AND p.profile_id = x.id", iUserId, strXML))
            using (oCmd.Connection)
            {
                oCmd.ExecuteNonQuery();
            }
        }
    }

    public static class MFCommonMethods
    {
        // Lists each non-empty profile id with its position, 1 for the first; string.Empty when
        // there is none.
        public static string CreateProfileSeqXml(string[] strProfIds)
        {
            // Positions are counted after empty ids are dropped, so ["7", "", "3"] gives
            // <Profiles><Profile Id="7" Seq="1" /><Profile Id="3" Seq="2" /></Profiles>.
            string[] strIds = strProfIds.Where(s => s != string.Empty).ToArray();
            if (strIds.Length == 0)
                return string.Empty;
            return new XElement("Profiles", strIds.Select((s, i) => new XElement("Profile", new XAttribute("Id", s), new XAttribute("Seq", i + 1))))
                .ToString(SaveOptions.DisableFormatting);
        }
    }
}
