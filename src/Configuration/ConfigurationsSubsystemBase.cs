/*
 * Builds and fills configuration objects by reflection. The constructor instantiates members
 * marked CreateInstance. Initialize then goes through the members marked Configuration; for each
 * object found, it fills PropertyInitialize members from matching nodes in the stored
 * ConfigurationNodesCollection, runs its AfterPropertyAutoInitialize methods, then its
 * CustomInitialize methods, then starts its CustomInitializeAsync methods. A coroutine waits until
 * every async method has reported back, then sets Initialized and invokes the callback. The nodes
 * collection is dropped at the end of Initialize, so each instance expects a single Initialize
 * call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using UnityEngine;

using Initialization;

namespace Configuration
{
    public class ConfigurationsSubsystemBase : IInitializable
    {
        public bool Initialized { get; private set; }
        
        private ConfigurationNodesCollection CurrentNodesCollection { get; set; }
        
        /// <summary>
        /// Holds one entry per async initialization method still running. The same configuration
        /// object appears once for each of its pending methods, and initialization completes only
        /// when the list is empty.
        /// </summary>
        private List<object> AsyncInitializingConfigurations { get; set; }
        
        private Action InitializedCallbackToInvoke { get; set; }

        public ConfigurationsSubsystemBase(ConfigurationNodesCollection configurationNodesCollection)
        {
            AsyncInitializingConfigurations = new List<object>();
            CurrentNodesCollection = configurationNodesCollection;

            // Runs in the constructor so the CreateInstance members already hold objects when
            // Initialize reads the Configuration members. A Configuration member still null at
            // that point is only logged.
            CreatePropertiesInstances();
        }

        public virtual void Initialize(Action initialized)
        {
            InitializedCallbackToInvoke = initialized;

            var configurations = ReflectionHelpers.GetAllMembersWithAttribute<ConfigurationAttribute>(GetType());
            foreach (var config in configurations)
            {
                var configObject = ReflectionHelpers.GetMemberValue(config.Key, this);
                if (configObject != null)
                {
                    ProcessSingleConfiguration(configObject);
                }
                else
                {
                    LogConfigurationNotCreatedBeforeInitialize(config.Key);
                }
            }

            // Unity runs a coroutine up to its first yield inside StartCoroutine. With no pending
            // async methods, Initialized is set and the callback fires before this call returns,
            // while the nodes collection is still set.
            Game.Coroutines.StartCoroutine(InvokeInitializeAfterAsyncCompleteRoutine());

            // Async methods received the collection as an argument earlier, so clearing the field
            // does not affect them. A second Initialize call would reach GetNodes on null for any
            // PropertyInitialize member.
            CurrentNodesCollection = null;
        }

        public void Deinitialize()
        {
            Initialized = false;
        }

        private void CreatePropertiesInstances()
        {
            var propertiesInitializeField = ReflectionHelpers.GetAllMembersWithAttribute<CreateInstanceAttribute>(GetType());
            foreach (var property in propertiesInitializeField)
            {
                // When the attribute names no custom type, the property or field gets a new
                // instance of its own declared type from the parameterless constructor.
                var typeOfInstance = property.Value.CustomInstanceType;
                PropertyInfo propertyInfo = property.Key as PropertyInfo;
                if (typeOfInstance == null && propertyInfo != null)
                {
                    typeOfInstance = propertyInfo.PropertyType;

                    propertyInfo.SetValue(this, Activator.CreateInstance(typeOfInstance));

                    continue;
                }

                FieldInfo fieldInfo = property.Key as FieldInfo;
                if (typeOfInstance == null && fieldInfo != null)
                {
                    typeOfInstance = fieldInfo.FieldType;

                    fieldInfo.SetValue(this, Activator.CreateInstance(typeOfInstance));
                }
            }
        }

        /// <summary>
        /// Order matters: properties are filled first so AfterPropertyAutoInitialize and
        /// CustomInitialize methods can read them, and async methods start last.
        /// </summary>
        private void ProcessSingleConfiguration(object configuration)
        {
            ProcessConfigPropertiesInitialize(configuration);
            ProcessConfigInitializeMethods(configuration);
            ProcessConfigInitializeAsyncMethods(configuration);
        }

        private void ProcessConfigPropertiesInitialize(object configuration)
        {
            // A type-level PropertyInitializeDefaultType supplies the source node type for members
            // whose attribute names none. Without it, that default is null.
            var configPropertyDefaultTypeAttribute = ReflectionHelpers.GetTypeAttribute<PropertyInitializeDefaultTypeAttribute>(configuration.GetType());
            var propertiesToInitialize = ReflectionHelpers.GetAllMembersWithAttribute<PropertyInitializeAttribute>(configuration.GetType());
            foreach (var memberInfoWithAttribute in propertiesToInitialize)
            {
                InitializeSingleMember(configuration, memberInfoWithAttribute.Key, memberInfoWithAttribute.Value, configPropertyDefaultTypeAttribute?.SourceObjectType);
            }
        }
        
        private void InitializeSingleMember(object configuration, MemberInfo member, PropertyInitializeAttribute initializeAttribute, Type defaultSourceType)
        {
            // Example: KitchenInputConfiguration.MaxHoverRange has no custom name, so a member
            // named MaxHoverRange is looked up on each KitchenInputConfigurationNode.
            string targetedPropertyName = string.IsNullOrEmpty(initializeAttribute.CustomPropertyName) ? member.Name : initializeAttribute.CustomPropertyName;
            // The as cast yields null when InitializerType is not a PropertyInitializer; after
            // logging, the member is left unset.
            PropertyInitializer initializer = Activator.CreateInstance(initializeAttribute.InitializerType) as PropertyInitializer;
            if (initializer == null)
            {
                LogFailedToCreatePropertyInitializer(initializeAttribute.InitializerType);

                return;
            }

            // The member's own SourceObjectType wins over the class default, as in
            // KitchensConfiguration.DefaultKitchenId, which reads from
            // GeneralKitchensConfigurationNode.
            Type sourceType = initializeAttribute.SourceObjectType ?? defaultSourceType;
            List<IConfigurationNode> sourceObjectsList = CurrentNodesCollection.GetNodes(sourceType);
            if (sourceObjectsList.Count == 0)
            {
                LogFailedToFindPropertyInitializeSourceObjects(member, sourceType);

                return;
            }

            // With, say, three matching nodes and an initializer that does not allow several
            // sources, only the first node feeds the member.
            if (!initializer.AllowProcessingFromMultipleSourceObjects && sourceObjectsList.Count > 1)
            {
                LogPropertyInitializerNotAbleToProcessMultipleSourceObjects(member, initializeAttribute.InitializerType);

                sourceObjectsList = sourceObjectsList.GetRange(0, 1);
            }

            foreach (var sourceObject in sourceObjectsList)
            {
                // A node lacking the named member is logged and skipped; the remaining nodes are
                // still processed.
                MemberInfo sourceProperty = ReflectionHelpers.GetMemberByName(targetedPropertyName, sourceObject.GetType());
                if (sourceProperty == null)
                {
                    LogFailedToFindPropertyInSourceObject(targetedPropertyName, sourceObject.GetType());

                    continue;
                }
                
                initializer.ProcessProperty(sourceObject, sourceProperty, configuration, member);
            }
        }

        private void ProcessConfigInitializeMethods(object configuration)
        { 
            var methodsToInitialize = ReflectionHelpers.GetAllMethodsWithAttribute<AfterPropertyAutoInitializeAttribute>(configuration.GetType());
            foreach (var memberInfoWithAttribute in methodsToInitialize)
            {
                try
                {
                    // Each method is invoked with no arguments. An exception is logged and the
                    // next method still runs. Reflection wraps exceptions thrown inside the method
                    // in TargetInvocationException, and that wrapper is what gets logged.
                    memberInfoWithAttribute.Key.Invoke(configuration, new object[]{});
                }
                catch (Exception e)
                {
                    Debug.LogError("Fatal error! Failed to call method defined by " + typeof(AfterPropertyAutoInitializeAttribute).Name + " attribute.");

                    Debug.LogException(e);
                }
            }

            var customInitializationMethods = ReflectionHelpers.GetAllMethodsWithAttribute<CustomInitializeAttribute>(configuration.GetType());
            foreach (var initializationMethod in customInitializationMethods)
            {
                try
                {
                    // Each CustomInitialize method takes the nodes collection as its only
                    // argument, as KitchensConfiguration.Initialize does.
                    initializationMethod.Key.Invoke(configuration, new object[]{CurrentNodesCollection});
                }
                catch (Exception e)
                {
                    Debug.LogError("Fatal error! Failed to call method defined by " + typeof(CustomInitializeAttribute).Name + " attribute.");
                    
                    Debug.LogException(e);
                }
            }
        }

        private void ProcessConfigInitializeAsyncMethods(object configuration)
        {
            var customAsyncInitializationMethods = ReflectionHelpers.GetAllMethodsWithAttribute<CustomInitializeAsyncAttribute>(configuration.GetType());
            foreach (var asyncInitializationMethod in customAsyncInitializationMethods)
            {
                // The entry is added before the call, so a method that invokes the completion
                // callback synchronously removes it again at once.
                AsyncInitializingConfigurations.Add(configuration);

                try
                {
                    // List.Remove drops one matching entry per call, so a configuration with two
                    // async methods stays pending until both callbacks run. Each async method must
                    // call this exactly once; one that never calls it keeps Initialized false for
                    // good.
                    Action asyncInitializeCompleted = () =>
                    {
                        AsyncInitializingConfigurations.Remove(configuration);
                    };

                    asyncInitializationMethod.Key.Invoke(configuration, new object[]{CurrentNodesCollection, asyncInitializeCompleted});
                }
                catch (Exception e)
                {
                    // A method that throws never reports completion, so its entry is removed here
                    // to keep the wait from hanging.
                    AsyncInitializingConfigurations.Remove(configuration);

                    Debug.LogError("Fatal error! Failed to call method defined by " + typeof(CustomInitializeAsyncAttribute).Name + " attribute.");

                    Debug.LogException(e);
                }
            }
        }

        private IEnumerator InvokeInitializeAfterAsyncCompleteRoutine()
        {
            while (AsyncInitializingConfigurations.Count > 0)
            {
                yield return null;
            }

            Initialized = true;

            InitializedCallbackToInvoke?.Invoke();
        }

        private void LogConfigurationNotCreatedBeforeInitialize(MemberInfo configurationProperty)
        {
            Debug.LogError("Fatal error! Property instance [" + configurationProperty.Name + "] in " + GetType().Name + " not set before initializing.");
        }

        private void LogFailedToCreatePropertyInitializer(Type propertyInitializerType)
        {
            // The ?.Name access keeps logging from throwing when the type is null; the helpers
            // below use the same pattern.
            Debug.LogError("Fatal error! Specified property initializer of type " + propertyInitializerType?.Name + " doesn't derive from " + typeof(PropertyInitializer).Name + "!");
        }

        private void LogFailedToFindPropertyInitializeSourceObjects(MemberInfo memberToInitialize, Type sourceObjectType)
        {
            Debug.LogError("Fatal error! Failed to find matching source type [" + sourceObjectType?.Name + "] for [" + memberToInitialize?.Name + "]");
        }

        private void LogPropertyInitializerNotAbleToProcessMultipleSourceObjects(MemberInfo member, Type propertyInitializer)
        {
            Debug.LogError("Error! Found more than one source object for property " + member?.Name + " but initializer of type " + propertyInitializer?.Name + " doesn't support this situation! Using first encountered source object.");
        }

        private void LogFailedToFindPropertyInSourceObject(string sourceObjectPropertyName, Type sourceObjectType)
        {
            Debug.LogError("Fatal error! Failed to find property [" + sourceObjectPropertyName + "] in type [" + sourceObjectType?.Name + "]");
        }
    }
}
