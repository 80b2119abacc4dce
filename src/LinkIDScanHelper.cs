// LinkIDScanHelper: the text of the QR code the TV shows for its link id (room number) and the way
// back from a scanned text to the id. The code is the app download address with the id as the
// "linkID" query parameter, so a plain QR reader leads to the app and the app reads the id.
using System;

public static class LinkIDScanHelper
{
    private const string LINK_ID_KEY = "linkID";

    public static string GetQRCodeByLinkID(string linkID)
    {
        string address = AppDownloadHelper.GetInstance().GetAppDownloadAddress() ?? string.Empty;
        string separator = address.Contains("?") ? "&" : "?";
        return address + separator + LINK_ID_KEY + "=" + Uri.EscapeDataString(linkID ?? string.Empty);
    }

    /// <summary>
    /// Empty when the text carries no link id; a text of digits only is taken as the id itself.
    /// </summary>
    public static string GetLinkIDByQRCode(string qrCode)
    {
        if (string.IsNullOrEmpty(qrCode))
        {
            return string.Empty;
        }
        string text = qrCode.Trim();
        int query = text.IndexOf('?');
        if (query >= 0)
        {
            string[] parameters = text.Substring(query + 1).Split('#')[0].Split('&');
            for (int i = 0; i < parameters.Length; i++)
            {
                int equal = parameters[i].IndexOf('=');
                if (equal > 0 && parameters[i].Substring(0, equal) == LINK_ID_KEY)
                {
                    return Uri.UnescapeDataString(parameters[i].Substring(equal + 1));
                }
            }
            return string.Empty;
        }
        for (int i = 0; i < text.Length; i++)
        {
            if (!char.IsDigit(text[i]))
            {
                return string.Empty;
            }
        }
        return text;
    }
}
