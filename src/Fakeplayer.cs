/*
 * Plays one Animator state named in the inspector at start; PlayAnim remembers the last state name
 * and ignores repeated requests for it.
 */
using UnityEngine;

public class Fakeplayer : MonoBehaviour
{
    [SerializeField]private Animator animator;
    private string currentAnim;
    
    public string AnimationName;
    
    private void Start()
    {
        PlayAnim(AnimationName);
    }

    private void PlayAnim(string anim)
    {
        if (currentAnim == anim) return;
        animator.Play(anim);
        currentAnim = anim;

    }
    
    
    
    // Update is called once per frame
    private void Update()
    {
   
    }
    
    
}
