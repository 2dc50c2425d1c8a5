/*
 * Steps of making maki in order: nori, rice, ingredients, rolling, numbered 0 to 3.
 */
namespace Sushi.GUI.Stands {
    
    public enum MakiProcessState {
        
        Nori = 0,
        Rice = 1,
        Ingredients = 2,
        Rolling = 3,
    }
}
