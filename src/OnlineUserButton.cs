/*
 * A list button for one user: it shows the user name and, when pressed, passes itself to the given
 * callback so the owner knows which user was chosen. It starts unhighlighted.
 */
using System;
using RALNOFEN.Users;
using UnityEngine;
using UnityEngine.UI;

public class OnlineUserButton : MonoBehaviour
{
    public string UserName { get; private set; }

    public void Initialize(UserData userData, Action<OnlineUserButton> onPressed)
    {
        UserName = userData.UserName;
        GetComponentInChildren<Text>().text = UserName;
        GetComponent<Button>().onClick.AddListener(() => onPressed(this));
        SetHighlighted(false);
    }

    public void SetHighlighted(bool highlighted)
    {
        GetComponent<Image>().color = highlighted ? ListViewButtonControl.HighlightColor : Color.white;
    }
}
