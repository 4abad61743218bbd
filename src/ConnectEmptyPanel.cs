/*
 * Holds one Text reference, label, and has no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectEmptyPanel : MonoBehaviour {

    public Text label;
}
