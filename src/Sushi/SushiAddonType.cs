/*
 * Kinds of sushi add-on, soy sauce and wasabi, with Unknown as the zero default.
 */
using Configuration;
using Shelter;
using Shelter.Tutorial;
using UnityEngine;

namespace Sushi {
    public enum SushiAddonType {
        Unknown, SoySauce, Wasabi
    }
}
