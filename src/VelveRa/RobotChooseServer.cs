/*
 * Fills a dropdown with the configured servers and, on click, hands the chosen server's address to
 * RobotMain.StepChooseServer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace VelveRa{
	public class RobotChooseServer : MonoBehaviour {
		/// <summary>
		/// Carries the server address next to the display text, so the selected option yields the
		/// address directly.
		/// </summary>
		private class Option : Dropdown.OptionData{
			public string val;
		}

		[SerializeField]
		private Dropdown serverPanel;
		[SerializeField]
		private Button button;

		[SerializeField]
		private RobotMain robotMain;
		// Use this for initialization
		void Awake () {
			ServerInfo[] infos = Config.Data.ServerList;
			List<Dropdown.OptionData> opts = new List<Dropdown.OptionData>();
			for(int i = 0;i < infos.Length;i++){
				string name = infos[i].name;
				string server = infos[i].server;
				Option opt = new Option();
				opt.text = name;
				opt.val = server;
				opts.Add(opt);
			}
			serverPanel.ClearOptions();
			serverPanel.AddOptions(opts);
			serverPanel.value = 0;

			button.onClick.AddListener (() => {
				// opts is built in the same order the dropdown shows, so the dropdown's value
				// indexes the matching option.
				robotMain.StepChooseServer((opts[serverPanel.value] as Option).val);
			});
		}
	
		void Start () {
		
		}

		void Update () {
		
		}
	}
}
