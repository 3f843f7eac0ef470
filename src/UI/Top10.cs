/*
 * Holds paired arrays of name and points labels for a leaderboard and has no behaviour of its own.
 */
using UnityEngine;
using UI.Extensions;
using UnityEngine.UI;

namespace UI
{
	public class Top10:MonoBehaviour
	{
        public UnityEngine.UI.Text[] m_names;
        public UnityEngine.UI.Text[] m_points;

        // Use this for initialization
        void Start() 
		{
		}

		// Update is called once per frame
		void Update() {
	
		}		
	}
}
