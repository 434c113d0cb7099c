// Replaces part of the outside Kim library: the barcode set of one demo KIM, read from its XML metadata.
using Kim.Entities.Entity;

namespace Kim.Serializer;

public class BlankNumbers : KimBlankNumbers
{
}
