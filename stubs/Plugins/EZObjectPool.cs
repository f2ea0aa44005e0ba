// Stand-in for the EZObjectPools plug-in: a component that hands out inactive copies of its template.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        public GameObject Template;
        public List<GameObject> ObjectList = new List<GameObject>();

        /// <summary>An inactive object of ObjectList placed there; a new copy of the template, named with its number in the list, when all are in use.</summary>
        public bool TryGetNextObject(Vector3 position, Quaternion rotation, out GameObject obj)
        {
            obj = ObjectList.FirstOrDefault(o => o && !o.activeSelf);
            if (obj == null)
            {
                obj = Instantiate(Template, transform);
                obj.name = Template.name + ObjectList.Count;
                ObjectList.Add(obj);
            }
            obj.transform.position = position;
            obj.transform.rotation = rotation;
            return true;
        }
    }
}
