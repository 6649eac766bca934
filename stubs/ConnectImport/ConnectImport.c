/* STAND-IN for the native import engine ConnectImport.dll (its maker's, not to be had here), with
 * the functions ConnectImport calls. GetImportTree lists a folder (each subfolder a company,
 * each file in it a file to import); the import calls walk that tree, report progress for each
 * company and file, and answer what they would import; the scenarios live as long as the process.
 * Every returned string is malloc'ed: the caller's marshaller frees it. */
#include <dirent.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef void (*ProcDefShowProgress)(int initProgress, int itemCompany, int itemFile);

typedef struct { char *text; size_t length; } Buffer;

static void Append(Buffer *aBuffer, const char *aFormat, ...)
{
    va_list args;
    va_start(args, aFormat);
    int needed = vsnprintf(NULL, 0, aFormat, args);
    va_end(args);
    aBuffer->text = realloc(aBuffer->text, aBuffer->length + needed + 1);
    va_start(args, aFormat);
    vsnprintf(aBuffer->text + aBuffer->length, needed + 1, aFormat, args);
    va_end(args);
    aBuffer->length += needed;
}

static void AppendEscaped(Buffer *aBuffer, const char *aText)
{
    for (; *aText; aText++)
    {
        switch (*aText)
        {
            case '&': Append(aBuffer, "&amp;"); break;
            case '<': Append(aBuffer, "&lt;"); break;
            case '>': Append(aBuffer, "&gt;"); break;
            case '"': Append(aBuffer, "&quot;"); break;
            default: Append(aBuffer, "%c", *aText);
        }
    }
}

static int Compare(const void *a, const void *b) { return strcmp(*(char **)a, *(char **)b); }

/* The sorted names in aFolder that are folders (aWantFolders) or regular files; aCount is set. */
static char **List(const char *aFolder, int aWantFolders, int *aCount)
{
    char **names = NULL;
    *aCount = 0;
    DIR *dir = opendir(aFolder);
    if (!dir) return NULL;
    for (struct dirent *entry; (entry = readdir(dir));)
    {
        char path[4096];
        struct stat info;
        snprintf(path, sizeof path, "%s/%s", aFolder, entry->d_name);
        if (entry->d_name[0] == '.' || stat(path, &info) != 0 || S_ISDIR(info.st_mode) != aWantFolders) continue;
        names = realloc(names, sizeof(char *) * (*aCount + 1));
        names[(*aCount)++] = strdup(entry->d_name);
    }
    closedir(dir);
    qsort(names, *aCount, sizeof(char *), Compare);
    return names;
}

char *GetImportTree(const char *folderToImport)
{
    Buffer xml = {0};
    int companies, files;
    char **companyNames = List(folderToImport, 1, &companies);
    Append(&xml, "<?xml version=\"1.0\"?><Companies>");
    for (int i = 0; i < companies; i++)
    {
        char path[4096];
        snprintf(path, sizeof path, "%s/%s", folderToImport, companyNames[i]);
        char **fileNames = List(path, 0, &files);
        Append(&xml, "<Company Name=\"");
        AppendEscaped(&xml, companyNames[i]);
        Append(&xml, "\">");
        for (int j = 0; j < files; j++)
        {
            Append(&xml, "<File>");
            AppendEscaped(&xml, fileNames[j]);
            Append(&xml, "</File>");
            free(fileNames[j]);
        }
        Append(&xml, "</Company>");
        free(fileNames);
        free(companyNames[i]);
    }
    free(companyNames);
    Append(&xml, "</Companies>");
    return xml.text;
}

/* Copies the XML text between aStart and aEnd, entities decoded. */
static char *Unescape(const char *aStart, const char *aEnd)
{
    static const char *entities[][2] = {{"&amp;", "&"}, {"&lt;", "<"}, {"&gt;", ">"}, {"&quot;", "\""}, {"&apos;", "'"}};
    Buffer text = {0};
    Append(&text, "");
    while (aStart < aEnd)
    {
        int replaced = 0;
        for (int i = 0; i < 5 && !replaced; i++)
        {
            size_t n = strlen(entities[i][0]);
            if (strncmp(aStart, entities[i][0], n) == 0)
            {
                Append(&text, "%s", entities[i][1]);
                aStart += n;
                replaced = 1;
            }
        }
        if (!replaced) Append(&text, "%c", *aStart++);
    }
    return text.text;
}

/* Walks the <Companies> tree: reports each company and file to the callback and lists them in the
 * answer. */
static char *ImportTree(const char *aTree, const char *aUser, const char *aHow, ProcDefShowProgress aCallBack)
{
    Buffer answer = {0};
    Append(&answer, "Import by %s with %s", aUser, aHow);
    int company = 0;
    for (const char *at = strstr(aTree, "<Company "); at; at = strstr(at, "<Company "))
    {
        const char *end = strstr(at, "</Company>");
        const char *tagEnd = strchr(at, '>');
        const char *name = strstr(at, "Name=\"");
        if (!end || tagEnd[-1] == '/') end = tagEnd;
        char *companyName = name && name < tagEnd ? Unescape(name + 6, strchr(name + 6, '"')) : strdup("");
        Append(&answer, "\nCompany %s:", companyName);
        free(companyName);
        if (aCallBack) aCallBack(1, ++company, 0);
        int file = 0;
        for (const char *f = strstr(tagEnd, "<File>"); f && f < end; f = strstr(f + 6, "<File>"))
        {
            char *fileName = Unescape(f + 6, strstr(f, "</File>"));
            Append(&answer, "%s %s", file++ ? "," : "", fileName);
            free(fileName);
            if (aCallBack) aCallBack(0, company, file);
        }
        at = end;
    }
    return answer.text;
}

static char *ImportFolder(const char *aFolder, const char *aUser, const char *aHow, ProcDefShowProgress aCallBack)
{
    char *tree = GetImportTree(aFolder);
    char *answer = ImportTree(tree, aUser, aHow, aCallBack);
    free(tree);
    return answer;
}

static char *Describe(const char *aFormat, const char *aText, int aNumber)
{
    Buffer how = {0};
    Append(&how, aFormat, aText ? aText : "", aNumber);
    return how.text;
}

char *ImportByImportTreeOptions(const char *tree, const char *user, const char *password, const char **passSoc, int options, ProcDefShowProgress cb)
{
    char *how = Describe("%soptions %d", "", options);
    char *answer = ImportTree(tree, user, how, cb);
    free(how);
    return answer;
}

char *ImportFolderOptions(const char *folder, const char *user, const char *password, const char **passSoc, int options, ProcDefShowProgress cb)
{
    char *how = Describe("%soptions %d", "", options);
    char *answer = ImportFolder(folder, user, how, cb);
    free(how);
    return answer;
}

char *ImportByImportTreeScenario(const char *tree, const char *user, const char *password, const char **passSoc, const char *codeScenario, ProcDefShowProgress cb)
{
    char *how = Describe("scenario %s", codeScenario, 0);
    char *answer = ImportTree(tree, user, how, cb);
    free(how);
    return answer;
}

char *ImportFolderScenario(const char *folder, const char *user, const char *password, const char **passSoc, const char *codeScenario, ProcDefShowProgress cb)
{
    char *how = Describe("scenario %s", codeScenario, 0);
    char *answer = ImportFolder(folder, user, how, cb);
    free(how);
    return answer;
}

/* Scenarios: a code, a name and the seven options, in the order of Preference's elements. */
typedef struct { char code[16]; char *name; int options[7]; } Scenario;
static const char *OptionNames[7] = {"Update", "UpdateHistory", "FourDigitYear", "CalcLengthService", "AlwaysCreateEvent",
                                     "CancelAndReplaceAnalyticalBreakdown", "DeleteAfterImport"};
static Scenario *Scenarios;
static int ScenarioCount, LastCode;

static void SetScenario(Scenario *aScenario, const char *aName, int a0, int a1, int a2, int a3, int a4, int a5, int a6)
{
    free(aScenario->name);
    aScenario->name = strdup(aName);
    int options[7] = {a0, a1, a2, a3, a4, a5, a6};
    memcpy(aScenario->options, options, sizeof options);
}

static Scenario *FindScenario(const char *aCode)
{
    for (int i = 0; i < ScenarioCount; i++)
        if (strcmp(Scenarios[i].code, aCode) == 0) return &Scenarios[i];
    return NULL;
}

char *GetAllScenarios(void)
{
    Buffer xml = {0};
    Append(&xml, "<?xml version=\"1.0\"?><Preferences>");
    for (int i = 0; i < ScenarioCount; i++)
    {
        Append(&xml, "<Preference Code=\"%s\" Name=\"", Scenarios[i].code);
        AppendEscaped(&xml, Scenarios[i].name);
        Append(&xml, "\">");
        for (int j = 0; j < 7; j++)
            Append(&xml, "<%s>%s</%s>", OptionNames[j], Scenarios[i].options[j] ? "TRUE" : "FALSE", OptionNames[j]);
        Append(&xml, "</Preference>");
    }
    Append(&xml, "</Preferences>");
    return xml.text;
}

char *AddScenario(const char *name, int update, int makeHisto, int fourDigitYear, int calcAnciennete, int alwaysCreateEvt, int importVentilAnnulRemp, int deleteAfterImport)
{
    Scenarios = realloc(Scenarios, sizeof(Scenario) * (ScenarioCount + 1));
    Scenario *scenario = &Scenarios[ScenarioCount++];
    memset(scenario, 0, sizeof *scenario);
    snprintf(scenario->code, sizeof scenario->code, "S%d", ++LastCode);
    SetScenario(scenario, name, update, makeHisto, fourDigitYear, calcAnciennete, alwaysCreateEvt, importVentilAnnulRemp, deleteAfterImport);
    return strdup(scenario->code);
}

void UpdateScenario(const char *code, const char *name, int update, int makeHisto, int fourDigitYear, int calcAnciennete, int alwaysCreateEvt, int importVentilAnnulRemp, int deleteAfterImport)
{
    Scenario *scenario = FindScenario(code);
    if (scenario) SetScenario(scenario, name, update, makeHisto, fourDigitYear, calcAnciennete, alwaysCreateEvt, importVentilAnnulRemp, deleteAfterImport);
}

void DeleteScenario(const char *code)
{
    Scenario *scenario = FindScenario(code);
    if (!scenario) return;
    free(scenario->name);
    *scenario = Scenarios[--ScenarioCount];
}
