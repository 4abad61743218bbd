/*
 * Runs a countdown scene. StartRestart loads "ForRestart". Start runs as a coroutine that lowers
 * Delay each frame and shows its whole seconds. Once five seconds have passed it calls Photon's
 * disconnect, and at zero it loads "Test".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets._Scripts
{
    class Resrart : MonoBehaviour
    {
        public Text Text;
        public float Delay = 30;
        public static void StartRestart()
        {
            SceneManager.LoadScene("ForRestart");
        }
        public IEnumerator Start()
        {
            var disconnectBelow = Delay - 5;
            while (Delay > 0)
            {
                Delay -= Time.deltaTime;
                // With Delay 30, Disconnect is called on every frame from 25 downward.
                if(Delay < disconnectBelow)
                {
                    PhotonNetwork.Disconnect();
                }
                Text.text = ((int)Delay).ToString();
                yield return null;
            }
            SceneManager.LoadScene("Test");
        }
    }
}
