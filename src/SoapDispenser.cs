/*
 * Drives a soap dispenser from a switch. Turning the switch on loads one liquid product into a
 * VirtualProductTransporter on the same object and starts its particle pour. After particleTime
 * seconds the switch is forced back down. Turning it off stops the transporter, slides the switch
 * back and stops the sound. The transporter only pours while the switch is not down.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

public class SoapDispenser : MonoBehaviour
{
    public Switch sw;
    public Vector3 onPosition;
    public Vector3 offPosition;
    public GameObject particlesToSet;
    public Transform startPoint;
    public float particleTime;
    public float quantityPerSphere;
    public int productId;

    [SerializeField]
    private Configuration.StandsConfiguration.VirtualProductSphereDataCell.VirtualSphereTypes virtualSphereType;

    private VirtualProductTransporter transporter;
    private QualityVFXController _ssfFluid;

    private void Awake()
    {
        sw.OnSwitchOn += Sw_OnSwitchOn;
        sw.OnSwitchOff += Sw_OnSwitchOff;
        // Reuses an existing transporter or adds one, so the dispenser works without one set up in
        // the scene.
        transporter = gameObject.GetComponent<VirtualProductTransporter>();
        if (transporter == null)
            transporter = gameObject.AddComponent<VirtualProductTransporter>();
        transporter.DoPourPredicate = () => { return sw.Mode != SwitchMode.Down; };
    }

    private void Sw_OnSwitchOn()
    {
        // The soap VFX is fetched on the first switch-on and cached for later activations.
        if (_ssfFluid == null) _ssfFluid = LanleTix.Singleton<QualityManager>.Me.GetVFX(VFXType.Soap);
        // Clearing before adding means each activation pours only this dispenser's product.
        transporter.currentProducts.Clear();
        transporter.currentProducts.Add(LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(this.productId).stats.CloneToPartStats(this.productId, ProductType.Liquid, 0.2f), 1);
        transporter.SetParticle(_ssfFluid, startPoint, -1, quantityPerSphere, Constants.Me.fluidInfos.StartingFluidsTemperature, virtualSphereType);
        // Every switch-on starts its own Stop coroutine, and earlier ones are not cancelled.
        StartCoroutine(Stop());
        MasterAudio.PlaySound3DAtTransform("Soap", transform);
        sw.transform.DOLocalMove(onPosition, 0.1f);
    }

    IEnumerator Stop()
    {
        yield return new WaitForSeconds(particleTime);
        // Setting Down makes DoPourPredicate return false, which ends the pour.
        sw.Mode = SwitchMode.Down;
    }

    private void Sw_OnSwitchOff()
    {
        transporter.StopCreate();
        sw.transform.DOLocalMove(offPosition, 0.1f);
        MasterAudio.StopAllOfSound("Soap");
    }
}
