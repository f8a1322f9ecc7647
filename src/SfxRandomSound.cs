using System.Collections.Generic;
using UnityEngine;

public class SfxRandomSound : MonoBehaviour
{
    public List<AudioClip> SoundList;
    // Use this for initialization
    void Start()
    {
        // Picks one clip at random; an empty list throws here.
        GetComponent<AudioSource>().clip = SoundList[Random.Range(0, SoundList.Count)];
        GetComponent<AudioSource>().Play();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
