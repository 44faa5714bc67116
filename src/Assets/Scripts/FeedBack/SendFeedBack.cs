/*
 * Opens an external feedback form in the browser when invoked.
 */
using UnityEngine;

public class SendFeedBack : MonoBehaviour
{
    public void OpenMyURL()
    {
        Application.OpenURL("https://feedback.example/forms/viewform");
    }

}
