/*
 * Shows one of two serialized buttons to match the given grade mode and hides the other.
 */
using UnityEngine;

public class GradeModeButton : MonoBehaviour {
    [SerializeField] private UIButton NormalButton;
    [SerializeField] private UIButton HardButton;

    public void SetGradeMode(GradeMode mode) {
        // A mode matching neither case leaves both buttons in their current active state.
        switch (mode) {
            case GradeMode.NORMAL:
                NormalButton.gameObject.SetActive(true);
                HardButton.gameObject.SetActive(false);
                break;
            case GradeMode.HARD:
                NormalButton.gameObject.SetActive(false);
                HardButton.gameObject.SetActive(true);
                break;
        }
    }
}
