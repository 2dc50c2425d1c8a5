/*
 * Owns seven kitchen-scoped services. The constructor builds each one and records it in a list.
 * Initialize runs them through an InitializationQueue in the same order, and only its completion
 * callback sets Initialized and invokes the caller's callback. Deinitialize tears them down in
 * that order, and scene events are broadcast to each service in list order.
 */
using System;
using System.Collections.Generic;
using Initialization;
using LanleTix;
using Baking.Phone;

public class KitchenServices : IInitializable
{
    public MobileNotifications MobileNotifications { get; private set; }
    public IToolsService Tools { get; private set; }
    public IObjectsFactoryService ObjectsFactory { get; private set; }
    public IFracturedObjectsService FracturedObjects { get; private set; }
    public IKitchenInputService KitchenInput { get; private set; }
    public IObjectContainerService ObjectContainer { get; private set; }
    public IStandsService Stands { get; private set; }

    public bool Initialized { get; private set; }

    /// <summary>
    /// Always saved into the default save, at priority 0.
    /// </summary>
    public bool SaveInDefaultSave { get{ return true;} }
    public int SavePriority { get{return 0;} }

    /// <summary>
    /// The order of registration here sets the order in which scene events reach the services.
    /// </summary>
    private List<IKitchenService> ServicesCollection { get; set; } = new List<IKitchenService>();

    public KitchenServices()
    {
        MobileNotifications = new MobileNotifications();
        Tools = new ToolsService();
        ObjectsFactory = new ObjectsFactoryService();
        FracturedObjects = new FracturedObjectsService();
        KitchenInput = new KitchenInputService();
        Stands = new StandsService();
        ObjectContainer = new ObjectContainerService();

        ServicesCollection.Add(MobileNotifications);
        ServicesCollection.Add(Tools);
        ServicesCollection.Add(ObjectsFactory);
        ServicesCollection.Add(FracturedObjects);
        ServicesCollection.Add(KitchenInput);
        ServicesCollection.Add(Stands);
        ServicesCollection.Add(ObjectContainer);
    }

    public void Initialize(Action initialized)
    {
        var queue = new InitializationQueue();
        queue.Add(MobileNotifications);
        queue.Add(Tools);
        queue.Add(ObjectsFactory);
        queue.Add(FracturedObjects);
        queue.Add(KitchenInput);
        queue.Add(Stands);
        queue.Add(ObjectContainer);
        queue.InitializeAll(() =>
        {
            Initialized = true;
            // The caller's callback may be null.
            initialized?.Invoke();
        });
    }

    /// <summary>
    /// Clears Initialized right after the calls return, without waiting on any service.
    /// </summary>
    public void Deinitialize()
    {
        MobileNotifications.Deinitialize();
        Tools.Deinitialize();
        ObjectsFactory.Deinitialize();
        FracturedObjects.Deinitialize();
        KitchenInput.Deinitialize();
        Stands.Deinitialize();
        ObjectContainer.Deinitialize();

        Initialized = false;
    }

    public void HandleLeavingKitchenGame()
    {
        foreach (var service in ServicesCollection)
        {
            service.HandleLeavingKitchenGame();
        }
    }

    public void HandleKitchenSceneLoaded()
    {
        foreach (var service in ServicesCollection)
        {
            service.HandleKitchenSceneLoaded();
        }
    }

    public void HandleKitchenSceneShown()
    {
        foreach (var service in ServicesCollection)
        {
            service.HandleKitchenSceneShown();
        }
    }
}
