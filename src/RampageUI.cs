/*
 * Shows two text labels on the game's main canvas and removes them once no viewed body remains.
 * Awake creates one GameObject per label, each with a TextMeshProUGUI placed under the canvas, and
 * SetPosition moves either root. OnDestroy destroys both the text components and their objects.
 */
using System.Linq;
using UnityEngine;

namespace Rampage
{
    internal class RampageUI : UnityEngine.MonoBehaviour
    {
        public GameObject RootObject1 { get; set; }

        public GameObject RootObject2 { get; set; }


        public TMPro.TextMeshProUGUI RampageCounterUI { get; set; }

        public TMPro.TextMeshProUGUI RampageCounterTimerUI { get; set; }


        public Transform Parent { get; set; }

        private void Awake()
        {
            // Parenting to the main canvas makes the labels draw as screen UI, which needs
            // RoR2Application.instance to be set before Awake runs.
            Parent = RoR2.RoR2Application.instance.mainCanvas.transform;
            RootObject1 = new GameObject("rmpgGO1");
            RootObject2 = new GameObject("rmpgGO2");
            RampageCounterUI = this.RootObject1.AddComponent<TMPro.TextMeshProUGUI>();
            RampageCounterUI.transform.SetParent(Parent);
            RampageCounterTimerUI = this.RootObject2.AddComponent<TMPro.TextMeshProUGUI>();
            RampageCounterTimerUI.transform.SetParent(Parent);
        }

        private void Update()
        {
            // Once the camera or the viewed player's body is gone, the component removes itself, and
            // OnDestroy tears down the text objects.
            if (RoR2.CameraRigController.readOnlyInstancesList.FirstOrDefault()?.viewer.masterController.master.GetBody() == null)
            {
                UnityEngine.Object.Destroy(this);
            }
        }

        private void OnDestroy()
        {
            UnityEngine.Object.Destroy(RampageCounterUI);
            UnityEngine.Object.Destroy(RampageCounterTimerUI);
            UnityEngine.Object.Destroy(RootObject1);
            UnityEngine.Object.Destroy(RootObject2);
        }

        /// <summary>
        /// roID 1 moves the first root, and any other value, not just 2, moves the second.
        /// </summary>
        public void SetPosition(Vector3 position, int roID)
        {
            if (roID == 1)
            {
                this.RootObject1.transform.position = position;
            }
            else
            {
                this.RootObject2.transform.position = position;
            }
        }
    }
}
