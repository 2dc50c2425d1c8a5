/*
 * Steps of making nigiri in order: rice, shaping, ingredients, nori, numbered 0 to 3.
 */
namespace Sushi.GUI.Stands {
    
    public enum NigiriProcessState {
        
        Rice = 0,
        Shaping = 1,
        Ingredients = 2,
        Nori = 3,
    }
}
