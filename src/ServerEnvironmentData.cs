/*
 * Asset naming one server environment: a display title, the API base address and the Firebase
 * share address.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ServerEnvironmentData", menuName = "ServerEnvironmentData", order = 1)]
public class ServerEnvironmentData : ScriptableObject
{
    public string title;
    public string serverURI;

    public string firebaseShareURI;
}
