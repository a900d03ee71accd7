/*
 * Plain message screen: Show activates it, sets the text and notifies the text object without
 * requiring a handler, and back returns control to the session.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class MultiplayerInfoScreen : MonoBehaviour
{
    public MultiplayerSession session;

    public TextMesh infoText;

    public MultiplayerInfoScreen()
    {
    }

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void Show(string text)
    {
        gameObject.SetActive(true);
        infoText.text = text;
        infoText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
    }

    public virtual void OnBack()
    {
        session.OnBackFromInfoScreen();
    }

    public virtual void Main()
    {
    }
}
