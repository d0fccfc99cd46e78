using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loading screen shown while the game scene reloads.
/// </summary>
public class LOADING : MonoBehaviour {
    public Text Prc;

    /// <summary>
    /// prc runs 0..100.
    /// </summary>
    public void SetPrc(float prc){
        Prc.text = ((int)prc).ToString() + "%";
    }
}
