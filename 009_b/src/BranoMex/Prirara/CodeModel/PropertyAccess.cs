/*
 * Chooses whether a generated property accessor is a backing field or a method.
 */
namespace BranoMex.Prirara.CodeModel {
    public enum PropertyAccess : int {
        Field = 0, Method = 1
    }
}
