/*
 * Acts only when the player's ID is "Builder". Once the player's z comes within 1.5625 of this
 * object's z, each physics step shrinks it by 0.05 on every axis and slides it back 0.05 in local
 * z. When the x scale drops below zero, it is zeroed and the object is deactivated.
 */
using UnityEngine;
using System;

public class Ass : MonoBehaviour
{
    private GameObject player;
    private bool isBuilder = false;
    private bool hideAss = false;

    float step = 0.05f;

    // Use this for initialization
    void Start ()
    {
        isBuilder = GameConstants.Player.ID.Equals("Builder");
        player = GameObject.FindGameObjectWithTag("Player");
    }
	
    void FixedUpdate ()
    {
        //Утка только для билдерши, если другой герой, то собака не исчезнет
        if(!isBuilder)
        {
            return;
        }

        if (Math.Abs(transform.position.z - player.transform.position.z) < 1.5625f)
        {
            // The flag latches, so shrinking continues even after the player moves away.
            hideAss = true; 
        }

        if(hideAss)
        {
            transform.localScale = new Vector3(transform.localScale.x - step, transform.localScale.y - step, transform.localScale.z - step);
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z - step);
            // From scale 1, roughly 21 steps pass before x goes negative.
            if (transform.localScale.x < 0)
            {
                transform.localScale = new Vector3(0, 0, 0);
                gameObject.SetActive(false);
            }
        }
    }
}
