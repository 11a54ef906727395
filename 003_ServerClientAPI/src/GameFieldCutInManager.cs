/*
 * Forwards cut-in requests for leader, goddess, enemy, diver, combo and over-dive skills to the
 * single serialized prd_Skill_CutIn component. Arguments pass through unchanged, except for the
 * leader flag.
 */
using UnityEngine;

/// <summary>
/// フィールドカットイン管理者
/// </summary>
public class GameFieldCutInManager : GameFieldManager<GameFieldCutInManager> {
    /// <summary>
    /// Every Start method calls through this reference.
    /// </summary>
    [SerializeField]
    private prd_Skill_CutIn cutIn;

    public void StartLeaderSkillCutIn(bool leader, ELEMENT elem, Texture face, string name, string info, int diverID) {
        // The leader flag is inverted before forwarding, so the component receives true when
        // leader is false.
        cutIn.StartLeaderSkillCutIn(!leader, elem, face, name, info, diverID);
    }

    public void StartGoddessSkillCutIn(Texture face, string text) {
        cutIn.StartGoddessSkillCutIn(face, text);
    }

    public void StartEnemySkillCutIn(string text) {
        cutIn.StartEnemySkillCutIn(text);
    }
	
    public void StartEnemySkillWithImageCutIn(string text, string image) {
        cutIn.StartEnemySkillWithImageCutIn(text, image);
    }

    public void StartDiverSkillCutIn(ELEMENT elem, string text, Texture body, int diverID) {
        cutIn.StartDiverSkillCutIn(elem, text, body, diverID);
    }

    public void StartComboCutIn(float val) {
        cutIn.StartComboCutIn(val);
    }
	
    public void StartOverDiveSkillCutIn(string name) {
        cutIn.StartOverDiveSkillCutIn(name);
    }
}
