using UnityEngine;
public class Logo_0 : MonoBehaviour {

    string nameLevels = "Logo";
	// Update is called once per frame
	void Update () {
        // Loads the Logo scene on the first frame; the name is fixed here rather than set in the
        // editor.
        Application.LoadLevel(nameLevels); 
       }
}
