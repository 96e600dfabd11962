/*
 * Tutorial base: Start registers the component with the level manager when one exists, or else
 * with the map manager; Launch runs TutoCoroutine, which is empty by default.
 */
using UnityEngine;
using System.Collections;

public class RALSAVO_BaseTuto : MonoBehaviour
{
    protected virtual void Start()
    {
        if (RALSAVO_LevelManager.Instance)
            RALSAVO_LevelManager.Instance.AddTutorial(this);
        else // it's the map
            RALSAVO_MapManager.Instance.AddTutorial(this);
    }

    public virtual IEnumerator TutoCoroutine()
    {
        yield break;
    }

    public void Launch()
    {
        StartCoroutine(TutoCoroutine());
    }
}
