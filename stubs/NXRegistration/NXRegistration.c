/* Stand-in for the licence DLL NXRegistration.dll, the licence server's client: it always refuses.
   No key is valid, every key reads as expired, version and product code are 0.
   Strings are UTF-16 (CharSet.Unicode); a returned one is malloc'ed, as the marshaller frees it. */
#include <stdint.h>
#include <stdlib.h>

int ProductVersionForKey(const uint16_t *key) { return 0; }

int ProductCodeForKey(const uint16_t *key) { return 0; }

/* One-byte bools: the imports read them as UnmanagedType.I1. */
char IsValid(const uint16_t *key) { return 0; }

char IsExpired(const uint16_t *key) { return 1; }

/* An empty string. */
uint16_t *ExpiryDate(const uint16_t *key) { return calloc(1, sizeof(uint16_t)); }
