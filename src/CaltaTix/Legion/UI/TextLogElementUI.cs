using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.UI
{
    /// <summary>
    /// One text row of the kill feed (join and leave notices, chat). It removes itself LIFE_TIME
    /// seconds after its text is set, or earlier when the animation event OnAnimationOver fires.
    /// </summary>
    public class TextLogElementUI : MonoBehaviour
    {
        private const float LIFE_TIME = 6;

        [SerializeField]
        private Text _text;

        private float _destroyTime = float.MaxValue;

        public string TextField
        {
            get { return _text.text; }
            set
            {
                _text.text = value;
                _destroyTime = Time.time + LIFE_TIME;
            }
        }

        private void Update()
        {
            if (_destroyTime < Time.time)
            {
                Destroy(gameObject);
            }
        }

        private void OnAnimationOver()
        {
            Destroy(gameObject);
        }
    }
}
