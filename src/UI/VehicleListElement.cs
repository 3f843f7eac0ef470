/*
 * One hangar list entry. Init spawns the tank model for its vehicle record under the pivot's
 * parent, marks the entry active when the player owns an item with that vehicle id, and colours
 * and labels the header by level. LateUpdate spins active models at 35 degrees per second. It
 * eases an unselected model's scale toward 70, placed just below the pivot's parent, and a
 * selected one toward 120, placed in front of the main camera.
 */
using UnityEngine;
using UnityEngine.UI;

using LevelObjects;

namespace UI
{
	public class VehicleListElement : MonoBehaviour
	{
		// root object for model
		public Transform m_viewPivot;

		// btns
		public Button m_startBtn;

		public Transform m_firstElement;
		public Transform m_endElement;

		public Image m_bgHeaderImage;
		public Text m_tankLevelText;
		public Color[] m_levelColors;

		private TankView m_view;

		private bool m_bIsActive;

		private VehicleList m_owner;

		private bool m_bIsSelected;

		public bool IsActive
		{
			get
			{
				return m_bIsActive;
			}
			set
			{
				m_bIsActive = value;
			}
		}

		public Button StartBtn
		{
			get
			{
				return m_startBtn;
			}
		}

		public Vector3 ViewPos
		{
			get
			{
				return m_viewPivot.position;
			}
		}

		public StaticData.vehicle Record
		{
			get; private set;
		}

		public void Init(StaticData.vehicle record, VehicleList owner, bool bShowLable)
		{
			m_owner = owner;
			Record = record;
			m_view = Factory.Instance.InstanceTankView(Record.id.Value, m_viewPivot.parent);
			m_view.EnableParticles(false);

			// check to active
			foreach(var tank in Reseption.RcClient.Instance.Rc.Items)
			{
				if (tank.vehicle_id == record.id.Value)
				{
					m_bIsActive = true;
					break;
				}
			}

			// Level 1 maps to m_levelColors[0], so the array needs at least as many entries as the
			// highest vehicle level.
			m_bgHeaderImage.color = m_levelColors[record.level.Value - 1];
			m_tankLevelText.text = LocalizedText.GetText("LABLE.VEHICLE_LIST.LEVEL") +" "+ record.level.Value;
			m_tankLevelText.gameObject.SetActive(bShowLable);
		}

		public void SetSelected(bool bSelected)
		{
			m_bIsSelected = bSelected;
		}

		void Start()
		{
		}

		void LateUpdate()
		{
			if (m_view == null)
				return;

			if (m_bIsActive)
			{
				m_view.transform.localRotation = m_view.transform.localRotation * Quaternion.Euler(0f, 35f*Time.deltaTime, 0f);
			}

			if (m_bIsSelected == false)
			{
				// The lerp factor deltaTime × 20 closes about a third of the remaining scale gap
				// per frame at 60 fps; the selected branch's factor of 6 closes about a tenth.
				m_view.transform.localScale = Vector3.Lerp(m_view.transform.localScale, new Vector3(70f, 70f, 70f), Time.deltaTime * 20f);
				// Position is assigned outright each frame rather than eased, so only the scale
				// animates.
				m_view.transform.position = m_viewPivot.parent.position + new Vector3(0f, -1f, 0f);
			}
			else
			{
				m_view.transform.localScale = Vector3.Lerp(m_view.transform.localScale, new Vector3(120f, 120f, 120f), Time.deltaTime * 6f);
				m_view.transform.position = Camera.main.transform.position + new Vector3(0f, -2f, 18f);
			}
		}
	}
}
