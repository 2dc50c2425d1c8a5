/*
 * Recognizes an input, with TryRecognize reporting whether it matched.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Serialization;

namespace Sushi.Minigames {
	public interface IInputRecognizer {
    
	    bool TryRecognize();
    }
}
