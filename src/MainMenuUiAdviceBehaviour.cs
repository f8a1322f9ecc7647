/*
 * Returns an advice entry picked at random from an inspector-filled list, avoiding the index
 * returned by the previous call.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainMenuUiAdviceBehaviour : MonoBehaviour 
{
    [System.Serializable]
    public class Advice
    {
        public string _description; 
    }

    public List<Advice> _adviceList;
    public int _adviceNumber;

    public Advice GetRandomAdvice()
    {
        var randomNumber = Random.Range(0, _adviceList.Count);
        // A repeat moves on by one and wraps, e.g. with 3 entries and last index 2, a roll of 2
        // becomes 3 and then 0. With one entry it is always 0, and an empty list makes the
        // indexing throw.
        if (_adviceNumber == randomNumber)
        {
            randomNumber++;
            if (randomNumber > _adviceList.Count-1)
	        {
                randomNumber = 0;
	        }
        }

        _adviceNumber = randomNumber;
        return _adviceList[_adviceNumber];
    }
}
