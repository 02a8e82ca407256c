// Stand-in of the iTween library: MoveTo and MoveAdd move the object in a straight line over "time" seconds after "delay", then send "oncomplete" to "oncompletetarget" (the object itself by default).
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 start, end;
    bool add, moving;
    float time, delay, elapsed;
    string oncomplete;
    GameObject oncompletetarget;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, false); }

    public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, args, true); }

    static void Launch(GameObject target, Hashtable args, bool add)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.add = add;
        tween.end = (Vector3)args[add ? "amount" : "position"];
        // Here "time" must be a boxed float. A missing value or an int throws here, unlike iTween,
        // which defaults time to one second and converts int and double arguments.
        tween.time = (float)args["time"];
        tween.delay = args.ContainsKey("delay") ? (float)args["delay"] : 0f;
        tween.oncomplete = args["oncomplete"] as string;
        tween.oncompletetarget = args["oncompletetarget"] as GameObject ?? target;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay) return;
        if (!moving)
        {
            moving = true;
            start = transform.position;
            if (add) end += start;
        }
        float t = time > 0f ? (elapsed - delay) / time : 1f;
        transform.position = Vector3.Lerp(start, end, t);
        if (t < 1f) return;
        Destroy(this);
        if (oncomplete != null) oncompletetarget.SendMessage(oncomplete);
    }
}
