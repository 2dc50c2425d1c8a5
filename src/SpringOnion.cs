/*
 * A spring onion part that splits while held when the "tut_separate" special action is pressed. It
 * is thrown from the hand, a WHITES_ID product is created at the hand spawn point without
 * charging, and a spawn point for GREENS_ID is left at its position. Then a sound plays and the
 * onion destroys itself.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using Rewired;
using LanleTix;

public class SpringOnion : ProductPart
{
    const int WHITES_ID = 175;
    const int GREENS_ID = 176;

    void Update()
    {
        if (this.ShouldSeparate())
        {
            Separate();
        }
    }

// Custom methods
    bool ShouldSeparate ()
    {
        return Player.Me.ActiveMovable == this 
            && Game.Input.SpecialAction.GetButtonDown(true, "tut_separate");
    }

    void Separate()
    {
        // The hand is emptied first, so the whites can be created into the hand spawn point.
        ActionsManager.Me.Throw(Player.Me.ActiveMovable, false);

        // The false fills the same argument Product.TryCreateProduct fills from Pay.
        ProductsManager.Me.CreateProduct(WHITES_ID, Player.Me.HandSpawnPoint, transform.position, false);

        this.SpawnOnionGreens();

        MasterAudio.PlaySound3DAtTransformAndForget("Onion", transform, variationName: "SFX_CrackOnion");
        Destroy(this.gameObject);
    }

    void SpawnOnionGreens()
    {
        GameObject greensProductSpawnObject = new GameObject();

        // AddComponent runs the component's Awake at once, before the position and idToCreate
        // below are set; both are in place by its Start.
        SpawnPointThatSpawnsProductPart greensProductSpawnPoint = 
            greensProductSpawnObject.AddComponent<SpawnPointThatSpawnsProductPart>();
        
        greensProductSpawnObject.transform.position = this.transform.position; 
        greensProductSpawnPoint.idToCreate = GREENS_ID;
    }
}
