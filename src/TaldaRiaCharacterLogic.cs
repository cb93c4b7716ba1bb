/*
 * Swaps the visible character model under this object while keeping one root Animator, the fire
 * point and the damage material wired to whichever model is current. Awake caches sibling
 * components and may restyle the gun bone. SetCharacter builds the new model from CharacterDefs,
 * moves its avatar to the root Animator, re-targets the spine and gun bones, then destroys the old
 * model. RemoveGun and HasGun hide the gun now and on later swaps. SetAsDriving replaces the model
 * with a given prefab and blocks further SetCharacter calls.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// TaldaRia character to include our weapon logic as well
/// </summary>
public class TaldaRiaCharacterLogic : MonoBehaviour
{
    public CharacterDefinitions CharacterDefs;
    public CommonDefs.CharacterName CurrentCharacterName = CommonDefs.CharacterName.Lister;

    public Transform CurrentCharacter;
	public Mesh GunReplacementMesh;
	public Material GunReplacementMat;
	public bool RemoveTheGun;
	public Transform GroundHUD;
    /// <summary>
    /// Cleared by RemoveGun; when false, SetCharacter hides the gun bone instead of moving the fire
    /// source onto it.
    /// </summary>
    bool HasGun=true;

    CommonDefs.CharacterName TaldaRiaCharacter;
    Animator TheAnimator;
    PlayerRunnerController PlayerRunnerLogic;
    GunProjectiles GunFireLogic;
    /// <summary>
    /// Set by SetAsDriving; while true SetCharacter returns without changing the model.
    /// </summary>
    bool IsDriving;

    // Use this for initialization
    void Start()
    {
        if (RemoveTheGun)
        {
            SetCharacter(CurrentCharacterName);
            RemoveGun();
        }
    }
    public void ShowEnemyHUD(bool onOff)
    {
        GroundHUD.gameObject.SetActive(onOff);
    }
    /// <summary>
    /// Hides the gun bone on the current model only; models created later are handled by the HasGun
    /// check in SetCharacter.
    /// </summary>
    public void RemoveGun()
    {
        HasGun = false;
        if (PlayerRunnerLogic != null)
        {
            PlayerRunnerLogic.RemoveGun();
        }
        var gunLeft = CurrentCharacter.FindChild(CharacterDefs.GunBoneName);
        if (gunLeft != null) {
            gunLeft.gameObject.SetActive(false);
            Debug.Log("RemoveGun " + gunLeft);
        }
		else
		{
			Debug.Log("Couldn't find gun mesh to remove it " + CharacterDefs.GunBoneName);
		}
    }

    public void SetAsDriving(Transform prefab)
    {
        ReplaceWithNewMesh(prefab);

        IsDriving = true;
    }
    public void ReplaceWithNewMesh(Transform prefab)
    {
        // Unity's Destroy is deferred to the end of the frame, so the old model's position and
        // rotation can still be read after the call. The new model is then turned 180 degrees
        // about Y.
        var cg = CurrentCharacter.gameObject;
        Destroy(cg);
        var pos = CurrentCharacter.position;
        var rot = CurrentCharacter.rotation;
        CurrentCharacter = Instantiate(prefab,transform);
        CurrentCharacter.transform.position = pos;
        CurrentCharacter.transform.rotation = rot;
        CurrentCharacter.transform.Rotate(new Vector3(0, 180, 0));
    }

    public void SetCharacter(CommonDefs.CharacterName type)
    {
        if (IsDriving) return;
        if (type == CurrentCharacterName) return;
        Debug.Log("Setting character from "+CurrentCharacterName +" to "+type);
        // Pose and old object are captured before CurrentCharacter is reassigned, and the old
        // model is destroyed only at the end.
        var pos = CurrentCharacter.position;
        var rot = CurrentCharacter.rotation;
        var cg = CurrentCharacter.gameObject;

        TaldaRiaCharacter = type;
        var pt=CharacterDefs.GetChracterPrefab(TaldaRiaCharacter);


        CurrentCharacter = Instantiate(pt, transform);
        // The prefab's own Animator only supplies its avatar. The root Animator takes that avatar
        // and the copy is destroyed, so a single Animator drives the model.
        var newAni=CurrentCharacter.transform.GetComponent<Animator>();
        var avatar = newAni.avatar;
        TheAnimator.avatar = avatar;
        Destroy(newAni);
        CurrentCharacter.transform.position = pos;
        CurrentCharacter.transform.rotation = rot;
        CurrentCharacter.transform.localScale = new Vector3(1f, 1f, 1f);

        if (PlayerRunnerLogic)
        {
            var bone = CurrentCharacter.FindChild(CharacterDefs.SpineBoneName);
            PlayerRunnerLogic.SpineRotate=bone;
        }
        if (GunFireLogic && HasGun)
        {
            {
                var gunLeft = CurrentCharacter.FindChild(CharacterDefs.GunBoneName);
                // Setting parent keeps the world pose, so the old local offsets are saved and
                // reapplied to keep the fire source at the same offset from the new gun bone.
                var pos2 = GunFireLogic.SourceObj.localPosition;
                var rot2 = GunFireLogic.SourceObj.localRotation;
                GunFireLogic.SourceObj.parent = gunLeft;
                GunFireLogic.SourceObj.localPosition = pos2;
                GunFireLogic.SourceObj.localRotation = rot2;
                var gl = GunFireLogic.SourceObj.parent;
                if(gl != null)
                {
                    var mr = gl.GetComponent<MeshRenderer>();
                    mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    Debug.Log("Apply Gun " + gunLeft);
                }
            }
        }
        else
        {
            var gunLeft = CurrentCharacter.FindChild(CharacterDefs.GunBoneName);
            if (gunLeft != null) {
                gunLeft.gameObject.SetActive(false);
            }
			else
			{
				Debug.Log("Could find Gun to Remove remove it ");
			}
		}
        {
            // Points DamageMaterial at the new skinned mesh, since the old model is about to be
            // destroyed.
            var cr = CurrentCharacter.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
            cr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            var dm = GetComponent<DamageMaterial>();
            if (dm != null)
            {
                dm.MaterialObject = cr.transform;
                dm.Reset();
            }
        }

		Destroy(cg);
        CurrentCharacterName = type;
    }

    void Awake()
    {
        TheAnimator = GetComponent<Animator>();
        PlayerRunnerLogic = GetComponent<PlayerRunnerController>();
        GunFireLogic = GetComponent<GunProjectiles>();

        if (GunReplacementMesh != null)
        {
            // The fire source's world pose is saved before the gun bone is reset to zero offset
            // and a -90 degree yaw. It is then restored so the firing point does not move with the
            // bone.
            var pos2 = GunFireLogic.SourceObj.position;
            var rot2 = GunFireLogic.SourceObj.rotation;
            var gunLeft = CurrentCharacter.FindChild(CharacterDefs.GunBoneName);
            var filter = gunLeft.GetComponent<MeshFilter>();
            filter.sharedMesh = GunReplacementMesh;
            var rend = gunLeft.GetComponent<MeshRenderer>();
            rend.sharedMaterial = GunReplacementMat;

            gunLeft.transform.localPosition = Vector3.zero;
            gunLeft.transform.localRotation = Quaternion.Euler(new Vector3(0,-90,0));
            GunFireLogic.SourceObj.position = pos2;
            GunFireLogic.SourceObj.rotation = rot2;
            Debug.Log("Replacing Gun Mesh" + gunLeft);
        }

        // The HUD starts hidden until ShowEnemyHUD turns it on.
        if (GroundHUD != null)
        {
            GroundHUD.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
