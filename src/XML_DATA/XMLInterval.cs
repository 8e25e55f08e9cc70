/*
 * Two serializable data structs that are visible only inside the assembly; both carry a
 * messageNum.
 */
using UnityEngine;

namespace XML_DATA {
    [System.Serializable]
    internal struct Interval
    {
        public float speed;	
        public int timing;
        public int messageNum;
    }

    [System.Serializable]
    internal struct ScenePhoto
    {
        public string name;
        public int messageNum;
    }

}
