/*
 * The categories a dish is evaluated in: mass, thermals and mistakes in art.
 */
namespace Sushi.DishEvaluation {
    public enum EvaluationCategoryType {
        Mass, Thermals, MistakesInArt
    }
}
