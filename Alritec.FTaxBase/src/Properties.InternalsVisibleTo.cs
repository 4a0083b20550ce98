using System.Runtime.CompilerServices;

// Lets the tests reach TaxCardManager (internal), the USB-key manager TaxCard uses.
[assembly: InternalsVisibleTo("Tests")]
