/*
 * Stand-in for the two INI file functions of Windows' kernel32 that SES.C_INIF imports
 * (GetPrivateProfileString and WritePrivateProfileString), so that the tests can run on Linux.
 * The test project builds it with gcc as libkernel32.so into its output folder.
 * Section and key names are matched without regard to case; values are trimmed.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define LINE_MAX_LEN 4096

/* Strips leading and trailing white space, line ends included, in place. */
static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        end--;
    *end = '\0';
    return s;
}

/* Returns 1 when the trimmed line is the header of the given section. */
static int is_section(const char *line, const char *section)
{
    size_t len = strlen(line);
    if (len < 2 || line[0] != '[' || line[len - 1] != ']')
        return 0;
    return len - 2 == strlen(section) && strncasecmp(line + 1, section, len - 2) == 0;
}

/* Returns the value when the trimmed line sets the given key, else NULL. Cuts the line at '='. */
static char *key_value(char *line, const char *key)
{
    char *eq = strchr(line, '=');
    if (eq == NULL)
        return NULL;
    *eq = '\0';
    if (strcasecmp(trim(line), key) != 0)
        return NULL;
    return trim(eq + 1);
}

static unsigned int copy_out(const char *value, char *ret, unsigned int size)
{
    size_t len = strlen(value);
    if (size == 0)
        return 0;
    if (len > size - 1)
        len = size - 1;
    memcpy(ret, value, len);
    ret[len] = '\0';
    return (unsigned int)len;
}

unsigned int GetPrivateProfileString(const char *section, const char *key, const char *def,
                                     char *ret, unsigned int size, const char *file)
{
    char line[LINE_MAX_LEN];
    int in_section = 0;
    FILE *fp = fopen(file, "r");
    if (def == NULL)
        def = "";
    if (fp == NULL)
        return copy_out(def, ret, size);
    while (fgets(line, sizeof line, fp) != NULL)
    {
        char *text = trim(line);
        char *value;
        if (text[0] == '[')
        {
            in_section = is_section(text, section);
            continue;
        }
        if (in_section && (value = key_value(text, key)) != NULL)
        {
            fclose(fp);
            return copy_out(value, ret, size);
        }
    }
    fclose(fp);
    return copy_out(def, ret, size);
}

int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    char **lines = NULL;
    size_t count = 0, i;
    size_t insert_at = (size_t)-1, replace_at = (size_t)-1;
    int in_section = 0, ok;
    char line[LINE_MAX_LEN];
    FILE *fp = fopen(file, "r");

    /* Keep the file's lines, noting where the key stands or where the section ends. */
    if (fp != NULL)
    {
        while (fgets(line, sizeof line, fp) != NULL)
        {
            char copy[LINE_MAX_LEN];
            char *text;
            lines = realloc(lines, (count + 1) * sizeof *lines);
            line[strcspn(line, "\r\n")] = '\0';
            lines[count] = strdup(line);
            strcpy(copy, line);
            text = trim(copy);
            if (text[0] == '[')
                in_section = is_section(text, section);
            else if (in_section && replace_at == (size_t)-1 && key_value(text, key) != NULL)
                replace_at = count;
            if (in_section && text[0] != '\0')
                insert_at = count + 1;
            count++;
        }
        fclose(fp);
    }

    fp = fopen(file, "w");
    if (fp == NULL)
    {
        for (i = 0; i < count; i++)
            free(lines[i]);
        free(lines);
        return 0;
    }
    for (i = 0; i < count; i++)
    {
        if (i == replace_at)
            fprintf(fp, "%s=%s\r\n", key, value);
        else
        {
            if (replace_at == (size_t)-1 && i == insert_at)
                fprintf(fp, "%s=%s\r\n", key, value);
            fprintf(fp, "%s\r\n", lines[i]);
        }
        free(lines[i]);
    }
    free(lines);
    if (replace_at == (size_t)-1 && insert_at == count)
        fprintf(fp, "%s=%s\r\n", key, value);
    else if (insert_at == (size_t)-1)
        fprintf(fp, "[%s]\r\n%s=%s\r\n", section, key, value);
    ok = fclose(fp) == 0;
    return ok;
}
