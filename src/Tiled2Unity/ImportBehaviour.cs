using System;
using UnityEngine;

namespace Tiled2Unity
{
    /// <summary>
    /// A MonoBehaviour that is added to an object if it was imported incorrectly.
    /// It serves as an error reporter. Rebuilding the map should remove this object.
    /// </summary>
    public class ImportBehaviour : MonoBehaviour
    {
        public string Tiled2UnityXmlPath = String.Empty;
        public string ExporterTiled2UnityVersion = "tiled2unity.version.not.set";

        /// <summary>
        /// Logs on every frame this component is enabled.
        /// </summary>
        void Update()
        {
            Debug.LogError(String.Format("ImportBehaviour based on '{0}' left in scene after importing. Check if import was successful and remove this object from scene {1}", this.Tiled2UnityXmlPath, this.gameObject.name));
        }
    }
}
