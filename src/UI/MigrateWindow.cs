/*
 * Offers to switch the player to another account. Init copies that account's guid, name, coins,
 * money, xp and vehicle count from a Table. OnEnable shows them, along with the level name derived
 * from xp and the client's migration attempt count. Migrating installs the new guid, turns on
 * auto-login and disconnects; both buttons honor the don't-show-again toggle.
 */
using MMO.Client.Unity.Reseption;
using MMO.Common.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class MigrateWindow : MonoBehaviour 
	{
		public Text m_accountName;
		public Text m_coinsCount;
		public Text m_moneyCount;
		public Text m_vehicleCount;
		public Text m_tryingCount;
		public Toggle m_dontShowAgain;

		private string Guid{get;set;}
		private string Name{get;set;}
		private int Coins{get;set;}
		private int Money{get;set;}
		private int Xp{get;set;}
		private int Vehicles{get;set;}

		/// <summary>
		/// Must be called before the window is enabled, because OnEnable displays these values.
		/// </summary>
		public void Init(Table data)
		{
			Guid = (string)data["guid"];
			Name = (string)data["name"];
			Coins = (int)data["coins"];
			Money = (int)data["money"];
			Xp = (int)data["xp"];
			Vehicles = (int)data["vehicles"];
		}

		void OnEnable()
		{
			var level = Core.Game.Instance.Xp2LevelName(Xp);
			m_accountName.text =  Name + " " + string.Format(LocalizedText.GetText("MIGRATION.LEVEL"), level);
			m_coinsCount.text = Coins.ToString();
			m_moneyCount.text = Money.ToString();
			m_vehicleCount.text = Vehicles.ToString();
			m_tryingCount.text = Reseption.RcClient.Instance.Rc.MigrateAttempts.ToString ();
		}

		public void OnMigrate()
		{
			Reseption.RcClient.Instance.Rc.Guid = Guid;
			StartScreen.AutoLogin = true;
			// Ticking the toggle clears CanMigrate.
			if (m_dontShowAgain.isOn) Reseption.RcClient.Instance.Rc.CanMigrate = false;
			Reseption.RcClient.Instance.Disconnect ();
		}

		public void OnCancel()
		{
			if (m_dontShowAgain.isOn) Reseption.RcClient.Instance.Rc.CanMigrate = false;
			gameObject.SetActive (false);
		}
	}
}
