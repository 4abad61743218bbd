using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.GamePlayer;

/// <summary>
/// This component is a built-in component used by the observer to collect statistics and transmit it to the server
/// </summary>
public class BuildStatsMonitor : MonoBehaviour, IInitializable, IPlayerComponent
{
    /// <summary>
    /// None sends nothing.
    /// </summary>
    private enum TypeBuild { None, Castle, Tower }

    [SerializeField] private TypeBuild typeBuild;

    private Target target;

    public void Init()
    {
        target = GetComponent<Target>();

        if (target == null)
            return;
    }

    /// <summary>
    /// Waits, checking every second, until the sender exists, then reports this building once.
    /// </summary>
    private IEnumerator Sender()
    {
        while (GameStatusSenderToServer.instance==null)
            yield return new WaitForSeconds(1);

        if (typeBuild == TypeBuild.Castle)
            GameStatusSenderToServer.instance.SetCastleTarget(target, target.CommandId);
        else if (typeBuild == TypeBuild.Tower)
            GameStatusSenderToServer.instance.SetTowerData(target, target.CommandId);
    }

    /// <summary>
    /// Inherited from the interface
    /// </summary>
    public void Stop()
    {
    }

    /// <summary>
    /// Inherited from the interface
    /// </summary>
    public void ResetComponent()
    {
        // The report starts on each reset, so each reset sends it again.
        StartCoroutine(Sender());
    }

    /// <summary>
    /// Inherited from the interface
    /// </summary>
    public void SysReinit(bool isController)
    {
    }
}
