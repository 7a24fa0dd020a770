/*
 * Keeps one persistent copy of this object across scene loads. The first instance to wake sets up
 * its direct children and survives. Any later instance destroys its own GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class DDOL : MonoBehaviour
{
    [SerializeField]
    private List<Transform> onlyInProduction;
    private static int activesDDOL = 0;

    private void Awake()
    {
        if (activesDDOL == 0)
        {
            Transform[] childs = GetComponentsInChildren<Transform>(true);
            List<Transform> childsInDDOL = new List<Transform>(childs);
            // GetComponentsInChildren also returns this transform and deeper descendants, so only
            // direct children are kept.
            childsInDDOL.RemoveAll(c => c.parent != transform);
            foreach (var item in childsInDDOL)
            {
                if (Debug.isDebugBuild)
                {
                    item.gameObject.SetActive(!onlyInProduction.Contains(item));
                }
                else
                {
                    item.gameObject.SetActive(true);
                }

            }

            activesDDOL++;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
