/*
 * Saves the typed text as the player's nickname, stores the settings and passes the name on, then
 * shows tips if they are turned on and destroys its own window.
 */
using UnityEngine;
using UnityEngine.UI;

public class NickName : MonoBehaviour
{
    public InputField Name;
    public GameObject Tips;

    public void OnOkClick()
    {
        SetNickName();
        CloseWindow();
    }

    public void CloseWindow()
    {
        if (GameConstants.Settings.isTipsOn)
            Tips.SetActive(true);
        Destroy(gameObject);
    }

    private void SetNickName()
    {
        GameConstants.Settings.Name = Name.text;
        FentaVo.SaveLoadData.SaveData();
        InitializeTTT.Instance.UpdateNickName();
    }
}
