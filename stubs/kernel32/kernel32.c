/*
 * Stand-in for the two Windows profile functions of kernel32 that Ini.IniFile imports, built as
 * libkernel32.so. Real INI reads and writes as Windows does them: "[section]" and "key=value"
 * lines, names matched without case, a missing key gives the default, a write adds or replaces
 * the key (a NULL value removes it) and fails when the folder is missing.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define LINE_SIZE 4096

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = 0;
    return s;
}

/* Windows takes both '\\' and '/' as separators, so C:\dir\a.ini names a folder here too. */
static FILE *open_profile(const char *path, const char *mode)
{
    char name[LINE_SIZE];
    snprintf(name, sizeof name, "%s", path);
    for (char *c = name; *c; c++)
        if (*c == '\\')
            *c = '/';
    return fopen(name, mode);
}

/* Returns 1 for a "[section]" line and puts its name in *name. */
static int section_of(char *line, char **name)
{
    char *s = trim(line), *close;
    if (*s != '[' || !(close = strchr(s, ']')))
        return 0;
    *close = 0;
    *name = trim(s + 1);
    return 1;
}

/* Returns 1 for a "key=value" line, with the trimmed key and value. */
static int entry_of(char *line, char **key, char **value)
{
    char *eq = strchr(line, '=');
    if (!eq)
        return 0;
    *eq = 0;
    *key = trim(line);
    *value = trim(eq + 1);
    return 1;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *returned, int size, const char *path)
{
    FILE *f = open_profile(path, "r");
    char line[LINE_SIZE], *name, *k, *v;
    const char *found = def ? def : "";
    int in_section = 0;
    if (size <= 0)
        return 0;
    while (f && fgets(line, sizeof line, f)) {
        if (section_of(line, &name))
            in_section = strcasecmp(name, section) == 0;
        else if (in_section && entry_of(line, &k, &v) && strcasecmp(k, key) == 0) {
            found = v;
            break;
        }
    }
    snprintf(returned, (size_t)size, "%s", found);
    if (f)
        fclose(f);
    return (int)strlen(returned);
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    FILE *f = open_profile(path, "r");
    char *text = NULL, line[LINE_SIZE], copy[LINE_SIZE], *name, *k, *v;
    size_t length = 0;
    int in_section = 0, seen_section = 0, done = 0;
    FILE *out = open_memstream(&text, &length);
    while (f && fgets(line, sizeof line, f)) {
        strcpy(copy, line);
        line[strcspn(line, "\r\n")] = 0;
        if (section_of(copy, &name)) {
            if (in_section && !done && value)
                fprintf(out, "%s=%s\r\n", key, value);
            if (in_section)
                done = 1;
            in_section = strcasecmp(name, section) == 0;
            seen_section |= in_section;
        } else if (in_section && entry_of(copy, &k, &v) && strcasecmp(k, key) == 0) {
            if (value && !done)
                fprintf(out, "%s=%s\r\n", key, value);
            done = 1;
            continue;
        }
        fprintf(out, "%s\r\n", line);
    }
    if (!done && value) {
        if (!seen_section)
            fprintf(out, "[%s]\r\n", section);
        fprintf(out, "%s=%s\r\n", key, value);
    }
    fclose(out);
    if (f)
        fclose(f);
    f = open_profile(path, "w");
    if (f) {
        fwrite(text, 1, length, f);
        fclose(f);
    }
    free(text);
    return f != NULL;
}
