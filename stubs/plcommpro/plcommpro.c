/*
 * Stand-in for the vendor device SDK plcommpro.dll, which is native and Windows only.
 * Built into libplcommpro.so beside the programs, where Mono finds it for
 * [DllImport("plcommpro.dll")]:
 *   gcc -shared -fPIC -O2 -o libplcommpro.so stubs/plcommpro/plcommpro.c
 *
 * It implements only the functions the project imports, on a plain text file form instead
 * of the vendor's binary one:
 *   ProtocolDataToBuffer  rows of "Name=value\t" fields (rows split by "\r\n") -> the file:
 *                         the same rows holding exactly the described fields in the described
 *                         order (missing ones empty, undescribed ones dropped), rows separated
 *                         by "\r\n". Returns the bytes written.
 *   BufferToProtocolData  that file -> in place: a line of described field names joined by
 *                         ',', then one line a row of values joined by ','; every line ends in
 *                         "\r\n", the rest of the first `length` bytes is zeroed. An empty or
 *                         missing value of a field whose type token begins with 'i' (a number
 *                         in the device's files) reads back as 0. Returns rows.
 *   Connect, Disconnect, SetDeviceData, GetDeviceData, GetDeviceDataCount, DeleteDeviceData:
 *                         a stand-in device on the loopback address that keeps its tables in
 *                         memory per connection handle (lost on Disconnect).
 * A table description is "table=N,Field=type,Field=type,..."; only the decoder reads the types.
 * Field and table names match without regard to case. Not thread-safe.
 *
 * Error returns:
 *   -1  null or unknown connection handle
 *   -2  missing argument (buffer, table name) or bad size
 *   -3  the table description names no fields
 *   -4  a row holds a field the table description lacks
 *   -5  the result does not fit the caller's buffer
 *   -6  out of memory
 */
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#define API __declspec(dllexport)
#else
#define API __attribute__((visibility("default")))
#endif

#define ERR_HANDLE (-1)
#define ERR_ARG    (-2)
#define ERR_DESC   (-3)
#define ERR_FIELD  (-4)
#define ERR_SPACE  (-5)
#define ERR_MEMORY (-6)

/* ---- text helpers ---- */

typedef struct { const char *p; size_t n; } span;

typedef struct { char *p; size_t n, cap; int oom; } sbuf;

static void sb_add(sbuf *b, const char *s, size_t n)
{
    if (b->oom) return;
    if (b->n + n + 1 > b->cap) {
        size_t cap = b->cap ? b->cap : 256;
        while (b->n + n + 1 > cap) cap *= 2;
        char *p = realloc(b->p, cap);
        if (!p) { b->oom = 1; return; }
        b->p = p;
        b->cap = cap;
    }
    memcpy(b->p + b->n, s, n);
    b->n += n;
    b->p[b->n] = '\0';
}

static int lower(int c) { return (c >= 'A' && c <= 'Z') ? c + 32 : c; }

static int span_ieq(span a, span b)
{
    if (a.n != b.n) return 0;
    for (size_t i = 0; i < a.n; i++)
        if (lower((unsigned char)a.p[i]) != lower((unsigned char)b.p[i])) return 0;
    return 1;
}

static int span_eq(span a, span b) { return a.n == b.n && memcmp(a.p, b.p, a.n) == 0; }

static span trim(span s)
{
    while (s.n && (s.p[0] == ' ' || s.p[0] == '\r' || s.p[0] == '\n')) { s.p++; s.n--; }
    while (s.n && (s.p[s.n - 1] == ' ' || s.p[s.n - 1] == '\r' || s.p[s.n - 1] == '\n')) s.n--;
    return s;
}

static span cstr(const char *s) { span r = { s ? s : "", s ? strlen(s) : 0 }; return r; }

static char *dup_span(span s)
{
    char *r = malloc(s.n + 1);
    if (r) { memcpy(r, s.p, s.n); r[s.n] = '\0'; }
    return r;
}

/* Next piece of *rest up to sep (the separator is consumed). Returns 0 when nothing is left. */
static int next_piece(span *rest, char sep, span *piece)
{
    if (rest->p == NULL || (rest->n == 0)) return 0;
    const char *e = memchr(rest->p, sep, rest->n);
    size_t len = e ? (size_t)(e - rest->p) : rest->n;
    piece->p = rest->p;
    piece->n = len;
    if (e) { rest->p += len + 1; rest->n -= len + 1; }
    else { rest->p += len; rest->n = 0; rest->p = NULL; }
    return 1;
}

/* ---- rows of "Name=value\t" fields ---- */

typedef struct { span name, value; } field;
typedef struct { field *f; int n; } row;

static void split_field(span piece, field *f)
{
    const char *eq = memchr(piece.p, '=', piece.n);
    if (eq) {
        f->name.p = piece.p; f->name.n = (size_t)(eq - piece.p);
        f->value.p = eq + 1; f->value.n = piece.n - f->name.n - 1;
    } else {
        f->name = piece;
        f->value.p = piece.p + piece.n; f->value.n = 0;
    }
    f->name = trim(f->name);
}

/* Splits a line into fields (pointing into the line). Returns the field count or ERR_MEMORY. */
static int parse_row(span line, row *r)
{
    span rest = line, piece;
    int cap = 0;
    r->f = NULL;
    r->n = 0;
    while (next_piece(&rest, '\t', &piece)) {
        field f;
        if (trim(piece).n == 0) continue;
        split_field(piece, &f);
        if (r->n == cap) {
            cap = cap ? cap * 2 : 8;
            field *p = realloc(r->f, sizeof(field) * (size_t)cap);
            if (!p) { free(r->f); r->f = NULL; return ERR_MEMORY; }
            r->f = p;
        }
        r->f[r->n++] = f;
    }
    return r->n;
}

/* Next line of *rest (split at '\n', a trailing '\r' dropped); empty lines are skipped. */
static int next_line(span *rest, span *line)
{
    while (next_piece(rest, '\n', line)) {
        if (line->n && line->p[line->n - 1] == '\r') line->n--;
        if (trim(*line).n) return 1;
    }
    return 0;
}

static const span *row_value(const row *r, span name)
{
    for (int i = 0; i < r->n; i++)
        if (span_ieq(r->f[i].name, name)) return &r->f[i].value;
    return NULL;
}

/* A described field: its name, and whether its type token begins with 'i' (a number). */
typedef struct { span name; int number; } dfield;

/* Fields of a description: the items after the first, each named by the text before its '='. */
static int parse_desc(const char *desc, dfield **fields)
{
    span rest = cstr(desc), item;
    int n = 0, cap = 0, first = 1;
    *fields = NULL;
    while (next_piece(&rest, ',', &item)) {
        if (first) { first = 0; continue; }
        const char *eq = memchr(item.p, '=', item.n);
        span name = { item.p, eq ? (size_t)(eq - item.p) : item.n };
        span type = { eq ? eq + 1 : item.p, eq ? item.n - name.n - 1 : 0 };
        name = trim(name);
        type = trim(type);
        if (name.n == 0) continue;
        if (n == cap) {
            cap = cap ? cap * 2 : 16;
            dfield *p = realloc(*fields, sizeof(dfield) * (size_t)cap);
            if (!p) { free(*fields); *fields = NULL; return ERR_MEMORY; }
            *fields = p;
        }
        (*fields)[n].name = name;
        (*fields)[n++].number = type.n && lower((unsigned char)type.p[0]) == 'i';
    }
    return n;
}

/* ---- U-disk file encoding ---- */

API int ProtocolDataToBuffer(char *Buffer, const char *Datas, const char *ProStruct, const char *TableName)
{
    dfield *fields;
    span rest = cstr(Datas), line;
    sbuf out = { 0 };
    int nf, rows = 0;
    (void)TableName;
    if (!Buffer) return ERR_ARG;
    nf = parse_desc(ProStruct, &fields);
    if (nf < 0) return nf;
    if (nf == 0) return ERR_DESC;
    while (next_line(&rest, &line)) {
        row r;
        int n = parse_row(line, &r);
        if (n < 0) { free(fields); free(out.p); return n; }
        if (n == 0) continue;
        if (rows++) sb_add(&out, "\r\n", 2);
        for (int i = 0; i < nf; i++) {
            const span *v = row_value(&r, fields[i].name);
            sb_add(&out, fields[i].name.p, fields[i].name.n);
            sb_add(&out, "=", 1);
            if (v) sb_add(&out, v->p, v->n);
            sb_add(&out, "\t", 1);
        }
        free(r.f);
    }
    free(fields);
    if (out.oom) { free(out.p); return ERR_MEMORY; }
    if (out.n) memcpy(Buffer, out.p, out.n);
    free(out.p);
    return (int)out.n;
}

/* The callers give at least 2 * Datalen bytes; text longer than that is refused (or, with no
 * row to tell, left out). */
API int BufferToProtocolData(const char *ProStruct, char *Buffer, int Datalen)
{
    dfield *fields;
    sbuf out = { 0 };
    char *in;
    int nf, rows = 0, err = 0;
    if (!Buffer || Datalen < 0) return ERR_ARG;
    nf = parse_desc(ProStruct, &fields);
    if (nf < 0) return nf;
    if (nf == 0) return ERR_DESC;
    in = malloc((size_t)Datalen + 1);
    if (!in) { free(fields); return ERR_MEMORY; }
    memcpy(in, Buffer, (size_t)Datalen);
    {
        span rest = { in, (size_t)Datalen }, line;
        for (int i = 0; i < nf; i++) {
            if (i) sb_add(&out, ",", 1);
            sb_add(&out, fields[i].name.p, fields[i].name.n);
        }
        sb_add(&out, "\r\n", 2);
        while (!err && next_line(&rest, &line)) {
            row r;
            int n = parse_row(line, &r);
            if (n < 0) { err = n; break; }
            if (n == 0) continue;
            for (int j = 0; j < r.n && !err; j++) {
                int known = 0;
                for (int i = 0; i < nf && !known; i++) known = span_ieq(r.f[j].name, fields[i].name);
                if (!known) err = ERR_FIELD;
            }
            for (int i = 0; i < nf && !err; i++) {
                const span *v = row_value(&r, fields[i].name);
                if (i) sb_add(&out, ",", 1);
                if (v && v->n) sb_add(&out, v->p, v->n);
                else if (fields[i].number) sb_add(&out, "0", 1);
            }
            sb_add(&out, "\r\n", 2);
            rows++;
            free(r.f);
        }
    }
    free(fields);
    if (!err && out.oom) err = ERR_MEMORY;
    if (!err && out.n > 2 * (size_t)Datalen) {
        if (rows) err = ERR_SPACE;
        else out.n = 0;
    }
    if (err) { free(in); free(out.p); return err; }
    if (out.n) memcpy(Buffer, out.p, out.n);
    if (out.n < (size_t)Datalen) memset(Buffer + out.n, 0, (size_t)Datalen - out.n);
    free(in);
    free(out.p);
    return rows;
}

/* ---- the stand-in device ---- */

typedef struct { char **names, **values; int n; } drow;

typedef struct table {
    char *name;
    char **fields;          /* every field name seen, in first-seen order */
    int nfields;
    drow *rows;
    int nrows, caprows;
    struct table *next;
} table;

typedef struct device { table *tables; struct device *next; } device;

static device *devices;

static device *find_device(void *h)
{
    for (device *d = devices; d; d = d->next)
        if ((void *)d == h) return d;
    return NULL;
}

static table *find_table(device *d, span name)
{
    for (table *t = d->tables; t; t = t->next)
        if (span_ieq(cstr(t->name), name)) return t;
    return NULL;
}

static void free_drow(drow *r)
{
    for (int i = 0; i < r->n; i++) { free(r->names[i]); free(r->values[i]); }
    free(r->names);
    free(r->values);
}

static void free_table(table *t)
{
    for (int i = 0; i < t->nrows; i++) free_drow(&t->rows[i]);
    for (int i = 0; i < t->nfields; i++) free(t->fields[i]);
    free(t->rows);
    free(t->fields);
    free(t->name);
    free(t);
}

static span drow_value(const drow *r, span name)
{
    for (int i = 0; i < r->n; i++)
        if (span_ieq(cstr(r->names[i]), name)) return cstr(r->values[i]);
    return cstr("");
}

/* A filter is lines of "Name=value\t" conditions: a row matches when every condition of some
 * line holds. A filter with no condition matches every row. */
static int filter_empty(const char *filter)
{
    span rest = cstr(filter), line;
    while (next_line(&rest, &line)) {
        row r;
        int n = parse_row(line, &r);
        free(r.f);
        if (n != 0) return 0;
    }
    return 1;
}

static int row_matches(const drow *dr, const char *filter)
{
    span rest = cstr(filter), line;
    if (filter_empty(filter)) return 1;
    while (next_line(&rest, &line)) {
        row r;
        int n = parse_row(line, &r), all = 1;
        if (n < 0) return n;
        if (n == 0) continue;
        for (int i = 0; i < r.n && all; i++)
            all = span_eq(drow_value(dr, r.f[i].name), r.f[i].value);
        free(r.f);
        if (all) return 1;
    }
    return 0;
}

static int add_field_name(table *t, span name)
{
    for (int i = 0; i < t->nfields; i++)
        if (span_ieq(cstr(t->fields[i]), name)) return 0;
    char **p = realloc(t->fields, sizeof(char *) * (size_t)(t->nfields + 1));
    if (!p) return ERR_MEMORY;
    t->fields = p;
    if (!(t->fields[t->nfields] = dup_span(name))) return ERR_MEMORY;
    t->nfields++;
    return 0;
}

/* Accepts "key=value" items separated by ','; only a loopback ipaddress reaches the device. */
API void *Connect(const char *Parameters)
{
    span rest = cstr(Parameters), item;
    int ok = 0;
    while (next_piece(&rest, ',', &item)) {
        field f;
        split_field(item, &f);
        if (span_ieq(f.name, cstr("ipaddress"))) {
            span v = trim(f.value);
            ok = (v.n >= 4 && memcmp(v.p, "127.", 4) == 0) || span_ieq(v, cstr("localhost"))
                 || span_eq(v, cstr("::1"));
        }
    }
    if (!ok) return NULL;
    device *d = calloc(1, sizeof(device));
    if (!d) return NULL;
    d->next = devices;
    devices = d;
    return d;
}

API void Disconnect(void *h)
{
    for (device **pp = &devices; *pp; pp = &(*pp)->next) {
        if ((void *)*pp == h) {
            device *d = *pp;
            *pp = d->next;
            while (d->tables) {
                table *t = d->tables;
                d->tables = t->next;
                free_table(t);
            }
            free(d);
            return;
        }
    }
}

/* Adds each row of data to the table (rows are appended, never merged). */
API int SetDeviceData(void *h, const char *TableName, const char *Data, const char *Options)
{
    device *d = find_device(h);
    span tname = trim(cstr(TableName)), rest = cstr(Data), line;
    table *t;
    (void)Options;
    if (!d) return ERR_HANDLE;
    if (tname.n == 0) return ERR_ARG;
    if (!(t = find_table(d, tname))) {
        if (!(t = calloc(1, sizeof(table)))) return ERR_MEMORY;
        if (!(t->name = dup_span(tname))) { free(t); return ERR_MEMORY; }
        t->next = d->tables;
        d->tables = t;
    }
    while (next_line(&rest, &line)) {
        row r;
        drow dr = { 0 };
        int n = parse_row(line, &r);
        if (n < 0) return n;
        if (n == 0) continue;
        dr.names = calloc((size_t)n, sizeof(char *));
        dr.values = calloc((size_t)n, sizeof(char *));
        if (!dr.names || !dr.values) { free(r.f); free(dr.names); free(dr.values); return ERR_MEMORY; }
        for (int i = 0; i < n; i++) {
            int seen = 0;
            for (int j = 0; j < dr.n && !seen; j++) seen = span_ieq(cstr(dr.names[j]), r.f[i].name);
            if (seen) continue;
            dr.names[dr.n] = dup_span(r.f[i].name);
            dr.values[dr.n] = dup_span(r.f[i].value);
            dr.n++;
            if (!dr.names[dr.n - 1] || !dr.values[dr.n - 1] || add_field_name(t, r.f[i].name) < 0) {
                free(r.f); free_drow(&dr); return ERR_MEMORY;
            }
        }
        free(r.f);
        if (t->nrows == t->caprows) {
            int cap = t->caprows ? t->caprows * 2 : 16;
            drow *p = realloc(t->rows, sizeof(drow) * (size_t)cap);
            if (!p) { free_drow(&dr); return ERR_MEMORY; }
            t->rows = p;
            t->caprows = cap;
        }
        t->rows[t->nrows++] = dr;
    }
    return 0;
}

/* FieldNames: names separated by '\t' or ',', or "*" (or empty) for every field of the table. */
API int GetDeviceData(void *h, char *Buffer, int BufferSize, const char *TableName,
                      const char *FieldNames, const char *Filter, const char *Options)
{
    device *d = find_device(h);
    table *t;
    span names[256];
    int nf = 0, rows = 0;
    sbuf out = { 0 };
    (void)Options;
    if (!d) return ERR_HANDLE;
    if (!Buffer || BufferSize <= 0 || trim(cstr(TableName)).n == 0) return ERR_ARG;
    t = find_table(d, trim(cstr(TableName)));
    if (trim(cstr(FieldNames)).n == 0 || span_eq(trim(cstr(FieldNames)), cstr("*"))) {
        for (int i = 0; t && i < t->nfields && nf < 256; i++) names[nf++] = cstr(t->fields[i]);
    } else {
        span rest = cstr(FieldNames), piece;
        while (next_piece(&rest, '\t', &piece)) {
            span r2 = piece, name;
            while (next_piece(&r2, ',', &name))
                if (trim(name).n && nf < 256) names[nf++] = trim(name);
        }
    }
    if (nf) {
        for (int i = 0; i < nf; i++) {
            if (i) sb_add(&out, ",", 1);
            sb_add(&out, names[i].p, names[i].n);
        }
        sb_add(&out, "\r\n", 2);
        for (int k = 0; t && k < t->nrows; k++) {
            int m = row_matches(&t->rows[k], Filter);
            if (m < 0) { free(out.p); return m; }
            if (!m) continue;
            for (int i = 0; i < nf; i++) {
                span v = drow_value(&t->rows[k], names[i]);
                if (i) sb_add(&out, ",", 1);
                sb_add(&out, v.p, v.n);
            }
            sb_add(&out, "\r\n", 2);
            rows++;
        }
    }
    if (out.oom) { free(out.p); return ERR_MEMORY; }
    if (out.n + 1 > (size_t)BufferSize) { free(out.p); return ERR_SPACE; }
    if (out.n) memcpy(Buffer, out.p, out.n);
    Buffer[out.n] = '\0';
    free(out.p);
    return rows;
}

API int GetDeviceDataCount(void *h, const char *TableName, const char *Filter, const char *Options)
{
    device *d = find_device(h);
    table *t;
    int count = 0;
    (void)Options;
    if (!d) return ERR_HANDLE;
    if (trim(cstr(TableName)).n == 0) return ERR_ARG;
    if (!(t = find_table(d, trim(cstr(TableName))))) return 0;
    for (int k = 0; k < t->nrows; k++) {
        int m = row_matches(&t->rows[k], Filter);
        if (m < 0) return m;
        count += m;
    }
    return count;
}

/* Data is a filter as above: "Index=1\r\nIndex=3" removes the rows matching either line;
 * an empty one removes every row. */
API int DeleteDeviceData(void *h, const char *TableName, const char *Data, const char *Options)
{
    device *d = find_device(h);
    table *t;
    int kept = 0;
    (void)Options;
    if (!d) return ERR_HANDLE;
    if (trim(cstr(TableName)).n == 0) return ERR_ARG;
    if (!(t = find_table(d, trim(cstr(TableName))))) return 0;
    for (int k = 0; k < t->nrows; k++) {
        int m = row_matches(&t->rows[k], Data);
        if (m < 0) {
            while (k < t->nrows) t->rows[kept++] = t->rows[k++];
            t->nrows = kept;
            return m;
        }
        if (m) free_drow(&t->rows[k]);
        else t->rows[kept++] = t->rows[k];
    }
    t->nrows = kept;
    return 0;
}
