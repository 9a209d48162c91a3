using UnityEngine;

/// <summary>
/// This is the quick note class that goes with the inspector script
/// </summary>
public class RC_QuickNotes : MonoBehaviour
{
    /// <summary>
    /// Shows the note as a multi-line box between two and fifteen lines tall.
    /// </summary>
    [TextArea (2, 15)]
    public string quickNotes = string.Empty; //The quicknote text itself
}
