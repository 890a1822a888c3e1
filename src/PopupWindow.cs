/*
 * Shows either a single message or a sequence of messages. With a sequence, each close shows the
 * next message, and after the last one the window destroys itself and calls SecondInitialize.
 * CloseGame quits the application.
 */
using UnityEngine;
using FentaVo;
using UnityEngine.UI;

public class PopupWindow : MonoBehaviour
{
	public Text text;
	private string[] messages;
	private int messageIndex;

	public void Initialize(string message)
	{
		text.text = message;
	}
	
	public void Initialize(string[] messages)
	{
		this.messages = messages;
		// The array must have at least one element. messageIndex starts at 0, so with three
		// messages the third close destroys the window.
		text.text = messages[0];
	}

	public void CloseWindow()
	{
		InitializeTTT.Instance.PlayDefaultButtonSound();
		if (messages == null) {
			Destroy (gameObject);
		} 
		else {
			messageIndex++;
			if(messageIndex >= messages.Length){
				Destroy (gameObject);
				InitializeTTT.Instance.SecondInitialize();
			}
			else{
				text.text = messages[messageIndex];
			}
		}
	}

	public void CloseGame()
	{
		InitializeTTT.Instance.PlayDefaultButtonSound();
		Application.Quit();
	}
}
