using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(GUITexture))]
public class ForcedReset : MonoBehaviour
{

    void Update()
    {
        //if we are inside the edit collider we can process a force reset if needed
        if (CrossPlatformInputManager.GetButtonDown("ResetObject"))
        {
            // GetSceneAt(0) is the first loaded scene, not build index 0.
            SceneManager.LoadScene(SceneManager.GetSceneAt(0).name);
        }
    }
}
