// Stand-in for TextMeshPro (TMPro), not the renderer: an on-screen text prints itself when it changes.
using System;
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        private string shown;

        public string text
        {
            get => shown;
            set
            {
                if (value != shown)
                {
                    shown = value;
                    Console.WriteLine($"screen: {value} at {transform.position}");
                }
            }
        }
    }
}
