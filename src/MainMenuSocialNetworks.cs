/*
 * Opens the URL of the first configured entry whose Name exactly matches the requested name. Later
 * duplicates are ignored, and an unknown name opens nothing.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SocialNetworkReference
{
    public string Name;
    public string Url;
}

public class MainMenuSocialNetworks : MonoBehaviour
{
    public List<SocialNetworkReference> _socialNetworks = new List<SocialNetworkReference>();

    public void OpenSocialNetwork(string socialName)
    {
        foreach (SocialNetworkReference socialNetworkReference in _socialNetworks)
        {
            if (socialNetworkReference.Name == socialName)
            {
                Application.OpenURL(socialNetworkReference.Url);
                break;
            }
        }
    }
}
