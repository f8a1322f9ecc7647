using System.Collections.Generic;
using UnityEngine;

namespace CaltaTix.Legion.Tutorial
{
    /// <summary>
    /// The targets the current tutorial stage asks the player to look at or shoot. Stages add them
    /// when they start and remove each one once it is done.
    /// </summary>
    public class TargetibleManager : MonoBehaviour
    {
        private readonly List<GameObject> _targetList = new List<GameObject>();

        public List<GameObject> TargetList
        {
            get { return _targetList; }
        }

        public void AddTargetObject(GameObject target)
        {
            if (!_targetList.Contains(target))
            {
                _targetList.Add(target);
            }
        }

        public void RemoveTargetObject(GameObject target)
        {
            _targetList.Remove(target);
        }
    }
}
