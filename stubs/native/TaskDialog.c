/* Stand-in for the TaskDialog helper library: a Yes/No task dialog with a checkbox on the console. */
#include "dialog.h"

int ShowTaskDialogWithCheckbox(const uint16_t *title, const uint16_t *instruction, const uint16_t *content,
                               const uint16_t *checkboxText, int *checked)
{
    dprintf(1, "[TaskDialog] ");
    put16(title);
    dprintf(1, "\n");
    put16(instruction);
    dprintf(1, "\n");
    put16(content);
    dprintf(1, "\n[ ] ");
    put16(checkboxText);
    dprintf(1, "\nYes/No? ");
    int yes = answered_yes();
    dprintf(1, "Tick the box? ");
    *checked = answered_yes();
    return yes ? 6 : 7;
}
