/*
 * Keeps the email last passed to SetEmail on one shared instance.
 */
using UnityEngine;

public class MinimapManager : MonoBehaviour
{
    public static MinimapManager instance;

    public string email;

    void Awake()
    {
        instance = this;
    }

    public void SetEmail(string _email)
    {
        email = _email;
    }
}
