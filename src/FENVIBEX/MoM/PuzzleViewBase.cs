/*
 * Shared base for puzzle views. It plays slide sounds on Show and Hide, fills the ability and
 * move-count labels, and owns the PuzzleClosed event. Subclasses raise that event through
 * PuzzleClosedEvent. On completion it shows a banner for six seconds and then calls the virtual
 * Hide, so a subclass's own close sequence runs.
 */
using UnityEngine;
using System.Collections;
using FENVIBEX.MoM; 

namespace FENVIBEX.MoM
{
public class PuzzleViewBase : MonoBehaviour {

    public GameObject PuzzleCompletedPrefab = null;
    public UILabel LabelTotalMoves = null;
    public UILabel LabelCurMoves = null;
    public UILabel LabelAbilityType = null;

    public delegate void PuzzleClosedDelegate(bool completed);
    public event PuzzleClosedDelegate PuzzleClosed = null;

    public virtual void Show()
    {        
        FENVIBEX.Common.AudioController.PlaySound(SoundID.UI_UISlideIn);
    }

    public virtual void Hide(){
        FENVIBEX.Common.AudioController.PlaySound(SoundID.UI_UISlideOut);
    }

    protected void PuzzleClosedEvent(bool completed)
    {
        // Raising with no subscribers does nothing.
        if(PuzzleClosed != null)
        {
            PuzzleClosed(completed);
        }
    }

    protected void OnPuzzleCompleted()
    {
        StartCoroutine(CoroutineDisplayCompleted());
    }

    IEnumerator CoroutineDisplayCompleted()
    {
        FENVIBEX.Common.AudioController.PlaySound(SoundID.Puzzles_Complete);
        GameObject completedGameObject = GameObject.Instantiate(PuzzleCompletedPrefab) as GameObject;

        Transform completedTransform = completedGameObject.transform;
        completedTransform.parent = this.transform;
        // Placed at local z -1 under the view and moved to the PuzzleUI layer, the banner shares
        // the puzzle's UI layer.
        completedTransform.localPosition = new Vector3(0, 0, -1f);
        completedTransform.localRotation = Quaternion.identity;
        completedTransform.localScale = Vector3.one;
        completedGameObject.layer = LayerMask.NameToLayer("PuzzleUI");

        yield return new WaitForSeconds(6f);

        // Hide is virtual, so a subclass's override runs here. In PipePuzzleView, that override
        // ends by raising PuzzleClosed.
        Hide();
    }

    protected void InitializeAbilityType(PuzzleAbilityType abilityType)
    {
        string abilityIcon = "";
        // Each ability writes its own one-character string to the label. Any other value falls
        // back to the same string as Will.
        switch (abilityType)
        {
            case PuzzleAbilityType.Strength:
                abilityIcon = "\uF200";
                break;
            case PuzzleAbilityType.Agility:
                abilityIcon = "\uF201";
                break;
            case PuzzleAbilityType.Observation:
                abilityIcon = "\uF202";
                break;
            case PuzzleAbilityType.Lore:
                abilityIcon = "\uF203";
                break;
            case PuzzleAbilityType.Influence:
                abilityIcon = "\uF204";
                break;
            case PuzzleAbilityType.Will:
                abilityIcon = "\uF205";
                break;
            default:
                abilityIcon = "\uF205";
                break;
        }
     
        LabelAbilityType.text = abilityIcon;
    } 

    /// <summary>
    /// Receives the puzzle's MoveMade event and shows current and total counts as plain integers.
    /// </summary>
    protected virtual void OnMoveCountUpdated(int curMoves, int totalMoves)
    {
        LabelCurMoves.text = curMoves.ToString();
        LabelTotalMoves.text = totalMoves.ToString();
    }
}
}
