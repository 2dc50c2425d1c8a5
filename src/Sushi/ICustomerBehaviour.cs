/*
 * A customer behaviour is bound by Init, run by UpdateBehaviour and released by Deinit, and
 * reports debug text, animation state and a reaction parameter name.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Sushi {
    public interface ICustomerBehaviour {
        void Init(SushiCustomer customer);
        void Deinit();
        void UpdateBehaviour();
        string GetDebugString();
        SushiCustomer.AnimationState GetAnimationState();
        string GetReactionParamName();
    }
}
