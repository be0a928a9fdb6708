/*
 * Declares a component with an empty Start that imports the Firebase namespaces.
 */
using UnityEngine;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Storage;

public class DataManager : MonoBehaviour
{
    void Start()
    {
    }
}
