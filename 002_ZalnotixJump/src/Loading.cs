/*
 * Steps a loading indicator round by -45 degrees every half second, zeroing the timer after each
 * step so leftover time is dropped. OnLayoutChanged sets aBR's local position to the camera's
 * half-width and negative half-height.
 */
using UnityEngine;

public class Loading : MonoBehaviour {
    public PackedSprite pS_LoadingIndicator;
    public GameObject aBR;
    float turnTime = 0.5f;
    float timeElapsed = 0;
    Vector3 indicatorEulerAngles;
    Transform indicatorTransform;

    void Start() {
        indicatorTransform = pS_LoadingIndicator.transform;
    }

    void Update() {
        timeElapsed += Time.deltaTime;
        if (timeElapsed >= turnTime) {
            timeElapsed = 0;
            indicatorEulerAngles = indicatorTransform.localEulerAngles;
            indicatorEulerAngles.z -= 45f;
            indicatorTransform.localEulerAngles = indicatorEulerAngles;
        }
    }

    public void OnLayoutChanged()
    {
        positionThis();
    }

    void positionThis() {
        float camWidth = 0f;
        float camHeight = 0f;
        if (GuiManagerExtra.ortoCam != null) {
            camHeight = GuiManagerExtra.ortoCam.orthographicSize;
            // With orthographicSize 5 on a 1920x1080 screen, the width is 5 * 1920 / 1080 ≈ 8.89,
            // so aBR goes to (8.89, -5, z). Without a camera, aBR goes to (0, 0, z).
            camWidth = GuiManagerExtra.ortoCam.orthographicSize * Screen.width / Screen.height;
        }
        aBR.gameObject.transform.localPosition = new Vector3(camWidth, -camHeight, aBR.transform.localPosition.z);
    }
}
