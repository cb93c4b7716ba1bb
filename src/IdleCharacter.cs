using UnityEngine;

public class IdleCharacter : MonoBehaviour
{
    private Animator Anims;

    // Start is called before the first frame update
    void Start()
    {
        Anims = GetComponent<Animator>();
        // Sets the animator's NoGun flag once at start so the character idles without a weapon.
        Anims.SetBool("NoGun", true);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
