/*
 * Loads the agreement list from the base/Settings/agreements.json text asset, parses it with
 * LitJson and indexes each entry by its ID so GetAgreement can find it. init must run before
 * either accessor returns loaded data.
 */
using System.Collections.Generic;
using Network;
using LitJson;
using UnityEngine;

public class AgreementInfo
{
    public string ID;
    public string title;
    public string content;
    public string url;
    public bool accept;
    public bool decline;
    public string agreementID;
    public bool hasClose;
    public bool quitOnDecline;
}

public class AgreementInfos
{
    public List<AgreementInfo> agreements;
}


public class AgreementsManager : Singleton<AgreementsManager>
{
    public const string JDCULA = "JDCULA";
    private List<AgreementInfo> m_agreements = new List<AgreementInfo>();
    private Dictionary<string, AgreementInfo> m_dict = new Dictionary<string, AgreementInfo>();

    public void init()
    {
        TextAsset agreementAsset = Singleton<ResourceManager>.GetInstance().LoadResource<TextAsset>("base/Settings/agreements.json");

        if (agreementAsset == null)
        {
            // A missing asset leaves both the list and the dictionary as they were.
            return;
        }

        AgreementInfos agreementInfo = JsonMapper.ToObject<AgreementInfos>(agreementAsset.text);

        if (agreementInfo != null)
        {
            m_agreements = agreementInfo.agreements;
		}

		m_dict = new Dictionary<string, AgreementInfo>();

		for (int i = 0; i < m_agreements.Count; i++)
		{
			// The indexer overwrites, so when two agreements share an ID the later one in the file
			// wins.
			m_dict[m_agreements[i].ID] = m_agreements[i];
		}
    }

    public List<AgreementInfo> agreements
    {
        get
        {
            return this.m_agreements;
        }
    }

    public AgreementInfo GetAgreement(string key)
    {
        if (this.m_dict.ContainsKey(key))
        {
            return this.m_dict[key];
        }

        // An unknown key gives null rather than throwing.
        return null;
    }

}
