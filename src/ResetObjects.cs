/*
 * Lets a group of Paper children be rebuilt. ShouldReset inspects the Paper objects found at
 * Start. Reset destroys this group and instantiates prefab in its place, passing the prefab on so
 * the new copy can reset again.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResetObjects : MonoBehaviour
{
    public List<Paper> checkCuts = new List<Paper>();

    private List<Paper> allPaper = new List<Paper>();
    public GameObject prefab;

    public bool ShouldReset()
    {
        if(checkCuts.Count > 0)
        {
            var noPaper = false;
            var existPaper = false;
            var deleted = false;
            foreach (var p in allPaper)
            {
                if (p == null || p.gameObject == null)
                {
                    if (!checkCuts.Contains(p))
                        noPaper = true;
                    deleted = true;
                    continue;
                }
                if (checkCuts.Contains(p))
                {
                    existPaper = true;
                }
            }
            // With no checkCuts this always returns true. Example: with checkCuts {A, C}, losing
            // any Paper outside them resets, and losing A while C survives also resets. Losing
            // only checkCuts papers while none of them survive does not reset.
            return noPaper || (existPaper && deleted);
        }
        return true;
    }

    // Start is called before the first frame update
    void Start()
    {
        allPaper.AddRange(GetComponentsInChildren<Paper>());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public ResetObjects Reset()
    {
        var position = transform.position;
        Destroy(gameObject);
        var go = Instantiate(prefab);
        go.transform.position = position;
        go.GetComponent<ResetObjects>().prefab = prefab;

        return go.GetComponent<ResetObjects>();
    }
}
