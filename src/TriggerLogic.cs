/*
 * Tracks whether a trigger collider is occupied and reports it through HasTriggered. The Switch
 * and PressurePad types stay triggered while anything touches them. The Timer type triggers on
 * entry, shrinks its x scale to zero at that moment, grows it back to full over TriggerTime, then
 * clears. Inverted flips every stored state, so an inverted pad reads triggered when empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerLogic : MonoBehaviour
{

    public enum Type
    {
        Switch,
        PressurePad,
        Timer
    }

    public Type TriggerType;
    public float TriggerTime = 1f;
    float Timer;
    private Vector3 originalScale;

    public bool Inverted;

    bool Triggered;

    List<Transform> TouchingObjects = new List<Transform>();

    public bool HasTriggered()
    {
        return Triggered;
    }

    // Use this for initialization
    void Start()
    {
        originalScale = transform.localScale;
        SetTriggered(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Triggered != Inverted is the un-inverted "on" state, so the countdown runs only while
        // truly on.
        if (Triggered != Inverted && Timer > 0f)
        {
            // For example, with TriggerTime 1 and Timer 0.25, the x scale is 75% of the original.
            float per = 1f - (Timer / TriggerTime);
            transform.localScale = new Vector3(per * originalScale.x, originalScale.y, originalScale.z);
            Timer -= Time.deltaTime;
            if (Timer <= 0f)
            {
                SetTriggered(false);
                transform.localScale = originalScale; // ie. reset the scale
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        Debug.Log("Collision object triggered");
        TouchingObjects.Add(other.gameObject.transform);

        if (TouchingObjects.Count > 0)
        {
            Debug.Log("Triggered object " + name + " with " + other.gameObject.name);
            SetTriggered(true);
        }

        if (TriggerType == Type.Timer)
        {
            // Each entry restarts the full countdown.
            Timer = TriggerTime;
        }
    }

    void OnTriggerExit(Collider other)
    {
        TouchingObjects.Remove(other.gameObject.transform);

        // The Timer type ignores exits and clears only when its countdown ends.
        if (TriggerType != Type.Timer)
        {
            if (TouchingObjects.Count <= 0)
            {
                SetTriggered(false);
            }
        }
    }

    void SetTriggered(bool onOff)
    {
        if (Inverted)
            Triggered = !onOff;
        else
            Triggered = onOff;
    }
}
