/*
 * Shows a request count on a label every frame: 0 while no ServerClient exists, a positive
 * overrideAPICount when set, otherwise the client's total request count plus one.
 */
using UnityEngine;

public class APIConnectCount : MonoBehaviour
{
    [SerializeField]
    private UILabel countLabel;

    void Update()
    {
        countLabel.text = GetCount().ToString();
    }

    private int GetCount()
    {
        if (SingletonMonoBehaviour<ServerClient>.Instance == null)
        {
            return 0;
        }

        if (SingletonMonoBehaviour<GlobalParamObject>.Instance.overrideAPICount > 0)
        {
            return SingletonMonoBehaviour<GlobalParamObject>.Instance.overrideAPICount;
        }

        return SingletonMonoBehaviour<ServerClient>.Instance.GetRequestTotalCount() + 1;
    }
}
