/*
 * Stand-in for the Windows library shlwapi.dll, for running under Mono: it holds only
 * StrCmpLogicalW, which NativeMethods declares. Built as libshlwapi.so beside the program.
 * Strings arrive as UTF-16 (CharSet.Unicode), so characters are uint16_t, not wchar_t.
 * Runs of digits compare by their numeric value; other characters compare ignoring letter case.
 */
#include <stdint.h>

static int is_digit(uint16_t c)
{
    return c >= '0' && c <= '9';
}

static uint16_t fold(uint16_t c)
{
    return (c >= 'A' && c <= 'Z') ? (uint16_t)(c - 'A' + 'a') : c;
}

int StrCmpLogicalW(const uint16_t *a, const uint16_t *b)
{
    while (*a && *b)
    {
        if (is_digit(*a) && is_digit(*b))
        {
            const uint16_t *na, *nb;
            int lena, lenb;
            while (*a == '0')
            {
                a++;
            }
            while (*b == '0')
            {
                b++;
            }
            for (na = a; is_digit(*na); na++)
            {
            }
            for (nb = b; is_digit(*nb); nb++)
            {
            }
            lena = (int)(na - a);
            lenb = (int)(nb - b);
            if (lena != lenb)
            {
                return lena < lenb ? -1 : 1;
            }
            for (; a < na; a++, b++)
            {
                if (*a != *b)
                {
                    return *a < *b ? -1 : 1;
                }
            }
            continue;
        }
        if (fold(*a) != fold(*b))
        {
            return fold(*a) < fold(*b) ? -1 : 1;
        }
        a++;
        b++;
    }
    return *a ? 1 : (*b ? -1 : 0);
}
