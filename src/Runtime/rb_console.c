/* The runtime that the C from AlgolCGenerator calls: build with cc -include src/Runtime/rb_console.c out.c -lm */
#include <math.h>
#include <stdio.h>

void rb_console_write_number(double value) { printf("%.15g", value); }

void rb_console_newline(void) { putchar('\n'); }
