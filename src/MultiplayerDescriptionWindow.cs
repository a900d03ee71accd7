/*
 * When enabled, checks whether the cloud-save user session is logged in: if so it shows the close
 * and enter buttons; if not it shows a translated must-log-in message and only the not-available
 * close button.
 */
using UnityEngine;

[System.Serializable]
public class MultiplayerDescriptionWindow : MonoBehaviour
{
    public TextMesh description;
    public GameObject buttonClose;
    public GameObject buttonEnter;
    public GameObject buttonCloseNotAvailable;
    
    public virtual void OnEnable()
    {
        if (CloudSave_UserSession.IsLoggedIn())
        {
            buttonClose.SetActive(true);
            buttonEnter.SetActive(true);
            buttonCloseNotAvailable.SetActive(false);
        }
        else
        {
            description.text = Trl.Get("tNetInfoMustBeLoggedInToEnterMultiplayer");
            // Lets components on the text object react to the new text; no error is raised if none
            // handles TextChanged.
            description.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
            buttonClose.SetActive(false);
            buttonEnter.SetActive(false);
            buttonCloseNotAvailable.SetActive(true);        
        }
    }
}
