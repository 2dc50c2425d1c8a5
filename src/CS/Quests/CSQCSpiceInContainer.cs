/*
 * Watches containers with a given id for an amount of one spice, and finishes the condition's
 * quest items once any one of them holds enough. Apply gathers the matching containers already in
 * the scene, reports a tracking quest item to the quests panel and listens for purchases, so
 * containers bought later are checked too. OnDestroy removes that listener. Check is polled and
 * stops at the first container that qualifies.
 */
using CS.GUI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCSpiceInContainer : CSQuestCondition
    {
        [SerializeField] int mainContainerId;

        [SerializeField] int spiceId;

        [SerializeField] float spiceQuantity;

        List<Container> containers = new List<Container>();

        public override void Apply()
        {
            base.Apply();

            containers = FindObjectsOfType<Container>().Where(x=>x.id == mainContainerId).ToList();
            
            createdQuests.Add(QuestsPanel.Me.ReportQuestProductInContainer(TargetStep, mainContainerId, spiceId, spiceQuantity));

            GUIBoxOfStuff.OnBuy += UpdateContainers;
        }

        public override bool Check()
        {

            foreach(var container in containers)
            {

                // When a mixture with some content is present, the spice is read from the flavours
                // the mixture has taken up, not from a separate spice part.
                var fluidPart = container.virtualProductPartStats.FirstOrDefault(x => x.productID == Constants.Me.fluidInfos.MixtureID && x.quantity > 0);

                if (fluidPart != null)
                {
                    if (fluidPart.takenFlavours.TryGetValue(spiceId, out var q))
                    {
                        // The configured amount is scaled by 100 before the comparison, so a
                        // spiceQuantity of 1.5 needs at least 150.
                        if (q >= spiceQuantity * 100f)
                        {
                            FinishQuests();
                            return true;
                        }
                    }
                }
                else
                {
                    var part = container.virtualProductPartStats.FirstOrDefault(x => x.productID == spiceId);

                    if (part != null)
                    {
                        if (part.quantity >= spiceQuantity * 100f)
                        {
                            FinishQuests();
                            return true;
                        }
                    }
                }
                
            }
            return false;
        }

        void UpdateContainers(Clickable c)
        {
            // A bought container is added only when its id matches mainContainerId.
            if(c is Container && (c as Container).id == mainContainerId)
            {
                containers.Add(c as Container);
            }
        }

        void OnDestroy()
        {
            GUIBoxOfStuff.OnBuy -= UpdateContainers;
        }
    }
}
