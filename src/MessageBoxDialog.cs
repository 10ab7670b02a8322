/*
 * Message box whose buttons either quit the application or report PlayOn.
 */
using UnityEngine;

public class MessageBoxDialog : Dialog 
{
    public void ExitGame()
    {
        Application.Quit();
    }

    public void ConnectToFacebook()
    {
        ResultState = Dialog.Result.PlayOn;
    }
}
