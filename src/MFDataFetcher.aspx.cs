/*
 * Serves plain-text replies to small background requests from mutual fund screens: it reads the
 * request's name-value pairs, picks a handler by TRANSTYPE, and writes that handler's text as the
 * whole response body. Each handler builds its business object from the logged-in user's session
 * connection string. SCH, SYSPROF and SPROF unpack one delimited DATA field, while SEQ reads
 * profid. Handlers log and swallow failures in their save or lookup calls, but failures elsewhere
 * reach ProcessRequest, which answers with status 500.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections.Specialized;

using FT;
using FT.MutualFundBL;
using FT.GenericBL;

public partial class MF_MFDataFetcher : System.Web.UI.Page
{
    /// <summary>
    /// No page markup is rendered, because ProcessRequest ends the request with CompleteRequest
    /// after writing its text.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        ProcessRequest();
    }

    private void ProcessRequest()
    {
        // Stays empty unless SCH, SYSPROF or SPROF returns text, so a SEQ request always gets an
        // empty body.
        string strResponse = string.Empty;
        try
        {
            NameValueCollection oNVC = FT.RequestManager.GetNameValueCollection();
            if (oNVC != null)
            {
                string strDATA;
                string strTransType = oNVC["TRANSTYPE"];
                // A missing or empty TRANSTYPE runs no handler and yields an empty 200 reply, as
                // does an unknown value through the default branch.
                if (strTransType != null && strTransType != string.Empty)
                {
                    switch (strTransType)
                    {
                        case "SEQ": //Save Profile Sequence
                            if (oNVC["profid"] != null)
                                SaveProfSequence(oNVC["profid"]);
                            break;
                        case "SCH": //Scheme Info
                            if (oNVC["DATA"] != null)
                            {
                                strDATA = oNVC["DATA"];
                                // DATA is "schemeCode|exchangeCode", e.g. "ABC|1" gives "ABC" and
                                // "1"; without a '|', reading sArray[1] throws and the catch below
                                // sets 500.
                                string[] sArray = strDATA.Split('|');
                                strResponse = GetSchemeInfo(sArray[0], sArray[1]);
                            }
                            break;
                        case "SYSPROF": //Save Clone Profile
                            if (oNVC["DATA"] != null)
                            {
                                strDATA = oNVC["DATA"];
                                // DATA is "profileName#schemes"; the scheme part is split further
                                // by UserProfile.GetSchemeList.
                                string[] sArray = strDATA.Split('#');
                                strResponse = SaveCloneSystemProfile(sArray[0], sArray[1]);
                            }
                            break;
                        case "SPROF":
                            if (oNVC["DATA"] != null)
                            {
                                strDATA = oNVC["DATA"];
                                // DATA carries four '#'-separated fields in order: profile id,
                                // profile name, default flag and schemes, e.g. "12#Growth#Y#...";
                                // fewer fields throw and end in status 500.
                                string[] sArray = strDATA.Split('#');
                                strResponse = SaveProfile(sArray[0], sArray[1], sArray[2], sArray[3]);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("MFDataFetcher.aspx", "ProcessRequest", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            Response.StatusCode = 500;
        }
        finally
        {
            // Runs in finally, so the caller always gets a body: the built text, or an empty
            // string when the type is unknown, a field is missing or anything throws; the catch
            // above logs what throws and sets status 500.
            Response.Write(strResponse);
            Response.Flush();
            Context.ApplicationInstance.CompleteRequest();
        }
    }

    private void SaveProfSequence(string strProfSeq)
    {
        // Built outside the try, so a failure reading the session reaches ProcessRequest's catch
        // and gives 500.
        UserProfile oUserProfile = new UserProfile(SessionManager.GetLoggedinUser.UserInfo.MFConString);

        try
        {
            // profid holds '|'-separated values that become the sequence XML; an empty XML result
            // skips the save.
            string[] strArray = strProfSeq.Split('|');
            string strXML = MFCommonMethods.CreateProfileSeqXml(strArray);

            if (strXML != string.Empty)
            {
                //Save
                oUserProfile.SaveUserProfileSequence(Convert.ToInt32(SessionManager.GetLoggedinUser.UserUniqueId), strXML);
            }
        }
        catch (Exception ex)
        {
            // Save errors are logged only; the caller still gets the empty 200 reply.
            ErrorLog.WriteLog("MFDataFetcher.aspx", "SaveProfSequence", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    private string GetSchemeInfo(string strSchemeCode, string strExchCode)
    {
        string strResponse = string.Empty;
        SchemeMaster oSchemeMaster = new SchemeMaster(SessionManager.GetLoggedinUser.UserInfo.MFConString);

        try
        {
            //Get Scheme Details
            GenericResponse oResponse = oSchemeMaster.GetSchemeDetails(strSchemeCode, SessionManager.GetLoggedinUser.XPlazaGroupId, Convert.ToInt32(strExchCode));
            // A false status leaves the reply empty; a non-numeric exchange code throws inside
            // this try and also returns an empty string, not a 500.
            if (oResponse.ResponseStatus)
            {
                string strIsNFO = oSchemeMaster.NFO ? "Yes" : "No";
                string strIsTaxSaving = oSchemeMaster.TaxSaving ? "Yes" : "No";

                string strTime = oSchemeMaster.PurchaseCutOffTime;
                // A non-blank cut-off time is reparsed and reformatted as 24-hour "HH:mm", e.g.
                // "3:00 PM" becomes "15:00".
                if (!string.IsNullOrEmpty(strTime.Trim()))
                {
                    DateTime date = Convert.ToDateTime(strTime);
                    strTime = date.ToString("HH:mm");
                }

                // Twenty '|'-separated fields, read by position on the client, so adding, removing
                // or reordering any of them shifts every later field.
                strResponse = oSchemeMaster.MinPurchaseAmountNewInvestors + "|" + oSchemeMaster.MaxPurchaseAmount + "|" +
                    oSchemeMaster.MinRedemptionUnits + "|" + oSchemeMaster.MaxRedeemUnits + "|" +
                    oSchemeMaster.AMCSchemeCode + "|" + oSchemeMaster.RTACode + "|" + oSchemeMaster.OptionCode + "|" + strIsNFO + "|" +
                    strIsTaxSaving + "|" + oSchemeMaster.PurchaseFlag + "|" + oSchemeMaster.RedeemFlag + "|" + oSchemeMaster.SIPFlag + "|" +
                    oSchemeMaster.OptionName + "|" + strTime + "|" + MFConfigManager.MF_MW_TRANSACTIONTYPE_ALLOWED + "|" + GenericConfigManager.IsAdminUser + "|" +
                    oSchemeMaster.MinPurchaseAmountExistingInvestors + "|" + oSchemeMaster.TransferInFlag + "|" +
                    oSchemeMaster.TransferInFlagAMC + "|" + MFConfigManager.IS_RTA_PAYMENT_MODE_DIRECT_TRANSFER;
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("MFDataFetcher.aspx", "GetSchemeInfo", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }

        return strResponse;
    }

    private string SaveCloneSystemProfile(string strProfName, string strSchemesValue)
    {
        string strResponse = string.Empty;
        // These setup calls sit outside the try, so their failures go to ProcessRequest and
        // produce a 500 instead of the error message.
        UserProfile oUserProfile = new UserProfile(SessionManager.GetLoggedinUser.UserInfo.MFConString);
        List<string> lstScheme = oUserProfile.GetSchemeList(strSchemesValue);
        string strXML = oUserProfile.CreateProfileSchemesXML(lstScheme);

        GenericResponse oResponse = new GenericResponse();
        try
        {
            // Saves under the upper-cased, trimmed name with fixed 'Y', 'Y' and -1 arguments,
            // where SaveProfile passes the request's default flag, 'N' and the parsed id.
            oResponse = oUserProfile.SaveUserProfile(Convert.ToInt32(SessionManager.GetLoggedinUser.UserUniqueId), strProfName.ToUpper().Trim(), 'Y', 'Y', strXML, -1);
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("MFDataFetcher.aspx", "SaveProfile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }

        // A thrown save leaves the response object created above in place, and its ResponseStatus
        // alone picks which of the two messages is returned.
        if (oResponse.ResponseStatus)
        {
            strResponse = "User Profile saved successfully!";
        }
        else
        {
            strResponse = "Error while saving User Profile";
        }

        return strResponse;
    }

    private string SaveProfile(string strProfId, string strProfName, string strDefaultProf, string strSchemesValue)
    {
        string strResponse = string.Empty;
        UserProfile oUserProfile = new UserProfile(SessionManager.GetLoggedinUser.UserInfo.MFConString);
        List<string> lstScheme = oUserProfile.GetSchemeList(strSchemesValue);
        string strXML = oUserProfile.CreateProfileSchemesXML(lstScheme);

        GenericResponse oResponse = new GenericResponse();
        try
        {
            // Convert.ToChar needs a one-character string such as "Y", and the id must parse as an
            // integer; otherwise the throw is logged here and the failure message is returned.
            oResponse = oUserProfile.SaveUserProfile(Convert.ToInt32(SessionManager.GetLoggedinUser.UserUniqueId), strProfName.ToUpper().Trim(), Convert.ToChar(strDefaultProf), 'N', strXML, Convert.ToInt32(strProfId));
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("MFDataFetcher.aspx", "SaveProfile", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }

        if (oResponse.ResponseStatus)
        {
            strResponse = "User Profile saved successfully!";
        }
        else
        {
            strResponse = "Error while saving User Profile";
        }

        return strResponse;
    }
}
