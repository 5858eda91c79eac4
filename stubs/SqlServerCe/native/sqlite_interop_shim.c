/* Stands in for SQLite.Interop (the native half of System.Data.SQLite 1.0.115.5) over the system libsqlite3. */

/*
 * The managed System.Data.SQLite.dll imports every native function from "SQLite.Interop.dll"
 * under a hashed entry point name (SI + 16 hex digits). This file exports those names: most are
 * plain forwards to libsqlite3; the *_interop helpers are written out below. The names come from
 * the ImplMap table of lib/netstandard2.0/System.Data.SQLite.dll in
 * Stub.System.Data.SQLite.Core.NetStandard 1.0.115.5 (`monodis --implmap`): another package
 * version has other names, so this file goes with that pinned version.
 * Built by System.Data.SqlServerCe.csproj: gcc -shared -fPIC ... -lsqlite3 -> libSQLite.Interop.so
 */
#include <sqlite3.h>
#include <string.h>
#include <stdint.h>

#define EXPORT __attribute__((visibility("default")))

/* Byte length of a NUL-terminated UTF-16 string. */
static int u16bytes(const void *p)
{
  const uint16_t *s = (const uint16_t *)p;
  int n = 0;
  if (!s) return 0;
  while (s[n]) n++;
  return n * 2;
}

static const char *with_len(const char *p, int *plen) { *plen = p ? (int)strlen(p) : 0; return p; }
static const void *with_len16(const void *p, int *plen) { *plen = u16bytes(p); return p; }

/* ---- the *_interop helpers ---- */

/* sqlite3_bind_parameter_name_interop */
EXPORT const char *SIa9b758d3ae2e9aea(sqlite3_stmt *s, int i, int *plen) { return with_len(sqlite3_bind_parameter_name(s, i), plen); }
/* sqlite3_column_database_name_interop, ...16 */
EXPORT const char *SI7da3b9691a73b4a2(sqlite3_stmt *s, int i, int *plen) { return with_len(sqlite3_column_database_name(s, i), plen); }
EXPORT const void *SIeea5cda6d9846aa5(sqlite3_stmt *s, int i, int *plen) { return with_len16(sqlite3_column_database_name16(s, i), plen); }
/* sqlite3_column_decltype_interop, ...16 */
EXPORT const char *SI8dd2c969f2a6a31e(sqlite3_stmt *s, int i, int *plen) { return with_len(sqlite3_column_decltype(s, i), plen); }
EXPORT const void *SI9ea49276dcf9849f(sqlite3_stmt *s, int i, int *plen) { return with_len16(sqlite3_column_decltype16(s, i), plen); }
/* sqlite3_column_name_interop, ...16 */
EXPORT const char *SI64119fb980b7e962(sqlite3_stmt *s, int i, int *plen) { return with_len(sqlite3_column_name(s, i), plen); }
EXPORT const void *SIc5d5610a73781fac(sqlite3_stmt *s, int i, int *plen) { return with_len16(sqlite3_column_name16(s, i), plen); }
/* sqlite3_column_origin_name_interop, ...16 */
EXPORT const char *SIdeb28053ce71d5b4(sqlite3_stmt *s, int i, int *plen) { return with_len(sqlite3_column_origin_name(s, i), plen); }
EXPORT const void *SI57335d3e329eea8d(sqlite3_stmt *s, int i, int *plen) { return with_len16(sqlite3_column_origin_name16(s, i), plen); }
/* sqlite3_column_table_name_interop, ...16 */
EXPORT const char *SI0fe7fecb92f1b44b(sqlite3_stmt *s, int i, int *plen) { return with_len(sqlite3_column_table_name(s, i), plen); }
EXPORT const void *SI72b05b1ad5f34d61(sqlite3_stmt *s, int i, int *plen) { return with_len16(sqlite3_column_table_name16(s, i), plen); }
/* sqlite3_column_text_interop, ...16: the length is the value's byte count */
EXPORT const void *SIe2cb515ade8c0235(sqlite3_stmt *s, int i, int *plen) { const void *p = sqlite3_column_text(s, i); *plen = sqlite3_column_bytes(s, i); return p; }
EXPORT const void *SIb84ee16d149e7562(sqlite3_stmt *s, int i, int *plen) { const void *p = sqlite3_column_text16(s, i); *plen = sqlite3_column_bytes16(s, i); return p; }
/* sqlite3_errmsg_interop */
EXPORT const char *SI9bf461db9bf83c22(sqlite3 *db, int *plen) { return with_len(sqlite3_errmsg(db), plen); }
/* sqlite3_prepare_interop: *plen is the length of the unparsed rest */
EXPORT int SIdca7c218fe9393fb(sqlite3 *db, const char *sql, int nbytes, sqlite3_stmt **ppstmt, const char **pztail, int *plen)
{
  int rc = sqlite3_prepare_v2(db, sql, nbytes, ppstmt, pztail);
  *plen = (*pztail != 0) ? (int)strlen(*pztail) : 0;
  return rc;
}
/* sqlite3_table_column_metadata_interop */
EXPORT int SIc8c63d94dd03040b(sqlite3 *db, const char *zDb, const char *zTable, const char *zCol, const char **pzType, const char **pzColl,
                               int *pNotNull, int *pPk, int *pAutoinc, int *pTypeLen, int *pCollLen)
{
  int rc = sqlite3_table_column_metadata(db, zDb, zTable, zCol, pzType, pzColl, pNotNull, pPk, pAutoinc);
  *pTypeLen = (*pzType != 0) ? (int)strlen(*pzType) : 0;
  *pCollLen = (*pzColl != 0) ? (int)strlen(*pzColl) : 0;
  return rc;
}
/* sqlite3_value_text_interop, ...16 */
EXPORT const void *SI013768ea228eaf06(sqlite3_value *v, int *plen) { const void *p = sqlite3_value_text(v); *plen = sqlite3_value_bytes(v); return p; }
EXPORT const void *SIa8e1a742a358dc07(sqlite3_value *v, int *plen) { const void *p = sqlite3_value_text16(v); *plen = sqlite3_value_bytes16(v); return p; }
/* sqlite3_malloc_size_interop */
EXPORT int SI24f5c83eaddd65e8(void *p) { return (int)sqlite3_msize(p); }
/* interop_libversion, interop_sourceid, interop_compileoption_used, interop_compileoption_get */
EXPORT const char *SI075258fe7332f5c9(void) { return "1.0.115.5"; }
EXPORT const char *SIab3ed5feb3c43f0c(void) { return "libSQLite.Interop.so shim over system libsqlite3"; }
EXPORT int SIada7f27769d7f95b(const char *name) { (void)name; return 0; }
EXPORT const char *SIc2d8715ee8c9e908(int n) { (void)n; return 0; }
/* sqlite3_close_interop: a connection closed while a statement of it is still stepping (a reader
 * not reset) would live on as a zombie, holding its read lock until that statement is finalized,
 * and every other connection's commit would wait on it; so its statements are reset and an open
 * transaction rolled back first, as System.Data.SQLite does itself before it closes a plain sqlite3. */
EXPORT int SIa1d7e21a548b910c(sqlite3 *db)
{
  sqlite3_stmt *s;
  for (s = sqlite3_next_stmt(db, 0); s; s = sqlite3_next_stmt(db, s))
    sqlite3_reset(s);
  if (!sqlite3_get_autocommit(db))
    sqlite3_exec(db, "ROLLBACK", 0, 0, 0);
  return sqlite3_close_v2(db);
}
/* sqlite3_create_function_interop: needCollSeq is not supported (no collation reaches the function) */
EXPORT int SIb391996b7b633820(sqlite3 *db, const char *name, int nArg, int eTextRep, void *pUser,
                               void (*xFunc)(sqlite3_context *, int, sqlite3_value **),
                               void (*xStep)(sqlite3_context *, int, sqlite3_value **),
                               void (*xFinal)(sqlite3_context *), int needCollSeq)
{
  (void)needCollSeq;
  return sqlite3_create_function(db, name, nArg, eTextRep, pUser, xFunc, xStep, xFinal);
}
/* sqlite3_finalize_interop, sqlite3_backup_finish_interop, sqlite3_blob_close_interop */
EXPORT int SIdbbe1b52f304f379(sqlite3_stmt *s) { return sqlite3_finalize(s); }
EXPORT int SI7cd7250399b1ea60(sqlite3_backup *b) { return sqlite3_backup_finish(b); }
EXPORT int SIf8090240c1414098(sqlite3_blob *b) { return sqlite3_blob_close(b); }
/* last_rows_affected(): rows changed by the last INSERT, UPDATE or DELETE; System.Data.SQLite.EF6
 * checks it after each insert/update/delete it sends */
static void last_rows_affected(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
  (void)argc; (void)argv;
  sqlite3_result_int(ctx, sqlite3_changes(sqlite3_context_db_handle(ctx)));
}
/* The string functions of the interop's extension set that System.Data.SQLite.EF6 writes into
 * queries (String.Contains/StartsWith/EndsWith/IndexOf, Left/Right/Reverse/Replicate) and that the
 * system libsqlite3 lacks. Positions and lengths count characters (UTF-8), as the interop's do. */
static int utf8_len(const unsigned char *s, int n)
{
  int count = 0, i;
  for (i = 0; i < n; i++) if ((s[i] & 0xC0) != 0x80) count++;
  return count;
}
/* byte offset of character number `chars` (0-based), or n when the string is shorter */
static int utf8_offset(const unsigned char *s, int n, int chars)
{
  int i = 0;
  while (i < n && chars > 0) { i++; while (i < n && (s[i] & 0xC0) == 0x80) i++; chars--; }
  return i;
}
#define NULL_IF_NULL(argc, argv) do { int k_; for (k_ = 0; k_ < (argc); k_++) if (sqlite3_value_type((argv)[k_]) == SQLITE_NULL) { sqlite3_result_null(ctx); return; } } while (0)
/* charindex(needle, haystack [, start]): 1-based character position, 0 when absent */
static void charindex_func(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
  const unsigned char *needle, *hay;
  int nn, nh, start = 1, from, i;
  NULL_IF_NULL(argc, argv);
  needle = sqlite3_value_text(argv[0]); nn = sqlite3_value_bytes(argv[0]);
  hay = sqlite3_value_text(argv[1]); nh = sqlite3_value_bytes(argv[1]);
  if (argc == 3 && (start = sqlite3_value_int(argv[2])) < 1) start = 1;
  from = utf8_offset(hay, nh, start - 1);
  for (i = from; i + nn <= nh; i++) {
    if ((hay[i] & 0xC0) == 0x80) continue;
    if (memcmp(hay + i, needle, nn) == 0) { sqlite3_result_int(ctx, utf8_len(hay, i) + 1); return; }
  }
  sqlite3_result_int(ctx, 0);
}
static void reverse_func(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
  const unsigned char *s; int n, i, out; char *r;
  NULL_IF_NULL(argc, argv);
  s = sqlite3_value_text(argv[0]); n = sqlite3_value_bytes(argv[0]);
  if (!(r = sqlite3_malloc(n + 1))) { sqlite3_result_error_nomem(ctx); return; }
  for (i = 0, out = n; i < n;) {
    int len = 1;
    while (i + len < n && (s[i + len] & 0xC0) == 0x80) len++;
    out -= len; memcpy(r + out, s + i, len); i += len;
  }
  sqlite3_result_text(ctx, r, n, sqlite3_free);
}
/* leftstr(s, n), rightstr(s, n): the first / last n characters */
static void leftstr_func(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
  const unsigned char *s; int n, count;
  NULL_IF_NULL(argc, argv);
  s = sqlite3_value_text(argv[0]); n = sqlite3_value_bytes(argv[0]); count = sqlite3_value_int(argv[1]);
  sqlite3_result_text(ctx, (const char *)s, utf8_offset(s, n, count < 0 ? 0 : count), SQLITE_TRANSIENT);
}
static void rightstr_func(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
  const unsigned char *s; int n, count, skip;
  NULL_IF_NULL(argc, argv);
  s = sqlite3_value_text(argv[0]); n = sqlite3_value_bytes(argv[0]); count = sqlite3_value_int(argv[1]);
  skip = utf8_len(s, n) - (count < 0 ? 0 : count);
  skip = utf8_offset(s, n, skip < 0 ? 0 : skip);
  sqlite3_result_text(ctx, (const char *)s + skip, n - skip, SQLITE_TRANSIENT);
}
/* replicate(s, n): s n times */
static void replicate_func(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
  const unsigned char *s; int n, times, i; char *r;
  NULL_IF_NULL(argc, argv);
  s = sqlite3_value_text(argv[0]); n = sqlite3_value_bytes(argv[0]); times = sqlite3_value_int(argv[1]);
  if (times < 0) times = 0;
  if (!(r = sqlite3_malloc64((sqlite3_uint64)n * times + 1))) { sqlite3_result_error_nomem(ctx); return; }
  for (i = 0; i < times; i++) memcpy(r + (size_t)i * n, s, n);
  sqlite3_result_text64(ctx, r, (sqlite3_uint64)n * times, sqlite3_free, SQLITE_UTF8);
}

/* sqlite3_open_interop: the extension functions above are registered whatever extFuncs says */
EXPORT int SIfcfad09d1b0a60ec(const char *filename, const char *vfs, int flags, int extFuncs, sqlite3 **ppdb)
{
  static const struct { const char *name; int args; void (*fn)(sqlite3_context *, int, sqlite3_value **); } funcs[] = {
    { "last_rows_affected", 0, last_rows_affected },
    { "charindex", 2, charindex_func }, { "charindex", 3, charindex_func },
    { "reverse", 1, reverse_func }, { "leftstr", 2, leftstr_func }, { "rightstr", 2, rightstr_func },
    { "replicate", 2, replicate_func },
  };
  size_t i;
  int rc = sqlite3_open_v2(filename, ppdb, flags, vfs);
  (void)extFuncs;
  for (i = 0; rc == SQLITE_OK && i < sizeof funcs / sizeof funcs[0]; i++)
    rc = sqlite3_create_function(*ppdb, funcs[i].name, funcs[i].args, SQLITE_UTF8 | (i ? SQLITE_DETERMINISTIC : 0), 0, funcs[i].fn, 0, 0);
  return rc;
}
/* sqlite3_open16_interop: the file name is UTF-8 too; the database text encoding becomes UTF-16 */
EXPORT int SId00f524badf4f5cf(const char *filename, const char *vfs, int flags, int extFuncs, sqlite3 **ppdb)
{
  int rc = SIfcfad09d1b0a60ec(filename, vfs, flags, extFuncs, ppdb);
  if (rc == SQLITE_OK) rc = sqlite3_exec(*ppdb, "PRAGMA encoding = \"UTF-16\";", 0, 0, 0);
  return rc;
}
/* sqlite3_reset_interop, sqlite3_changes_interop */
EXPORT int SI7a4943591207dd14(sqlite3_stmt *s) { return sqlite3_reset(s); }
EXPORT int SI6e6c544c028b2de9(sqlite3 *db) { return sqlite3_changes(db); }
/* sqlite3_context_collseq_interop: no collation known (the interop reads SQLite internals) */
EXPORT const char *SI2b074e8cf29cb472(sqlite3_context *ctx, int *ptype, int *enc, int *plen) { (void)ctx; *ptype = 0; *enc = 0; *plen = 0; return 0; }
/* sqlite3_context_collcompare_interop: binary comparison */
EXPORT int SIc0bb4eab77f5a999(sqlite3_context *ctx, const void *p1, int n1, const void *p2, int n2)
{
  int c = memcmp(p1, p2, n1 < n2 ? n1 : n2);
  (void)ctx;
  return c != 0 ? c : n1 - n2;
}
/* sqlite3_cursor_rowid_interop, sqlite3_index_column_info_interop, sqlite3_table_cursor_interop:
 * these read SQLite internals (CommandBehavior.KeyInfo); not available over the public API */
EXPORT int SI050169b0f137dcac(sqlite3_stmt *s, int cursor, sqlite3_int64 *rowid) { (void)s; (void)cursor; *rowid = 0; return SQLITE_ERROR; }
EXPORT int SI77ffe3fede90bfbb(sqlite3 *db, const char *zDb, const char *zIndex, const char *zCol, int *sortOrder, int *onError, const char **pzColl, int *plen)
{
  (void)db; (void)zDb; (void)zIndex; (void)zCol;
  *sortOrder = 0; *onError = 0; *pzColl = 0; *plen = 0;
  return SQLITE_ERROR;
}
EXPORT int SI349980d776ee39ac(sqlite3_stmt *s, int iDb, int root) { (void)s; (void)iDb; (void)root; return -1; }

/* ---- functions with more than one managed signature, or none in libsqlite3 ---- */

/* sqlite3_config_none / _int / _log share one entry point */
EXPORT int SIa069da76968b7553(int op, void *a, void *b)
{
  switch (op) {
  case SQLITE_CONFIG_SINGLETHREAD: case SQLITE_CONFIG_MULTITHREAD: case SQLITE_CONFIG_SERIALIZED:
    return sqlite3_config(op);
  case SQLITE_CONFIG_LOG:
    return sqlite3_config(op, (void (*)(void *, int, const char *))a, b);
  default:
    return sqlite3_config(op, (int)(intptr_t)a);
  }
}
/* sqlite3_db_config_charptr / _int_refint / _intptr_two_ints share one entry point */
EXPORT int SIf4199c70bfb81a15(sqlite3 *db, int op, void *a, void *b, void *c)
{
  switch (op) {
  case SQLITE_DBCONFIG_MAINDBNAME:
    return sqlite3_db_config(db, op, (const char *)a);
  case SQLITE_DBCONFIG_LOOKASIDE:
    return sqlite3_db_config(db, op, a, (int)(intptr_t)b, (int)(intptr_t)c);
  default:
    return sqlite3_db_config(db, op, (int)(intptr_t)a, (int *)b);
  }
}
/* sqlite3_mprintf: the managed side passes a ready string */
EXPORT char *SI1c7a7970970b9619(const char *s) { return sqlite3_mprintf("%s", s); }
/* sqlite3_key, sqlite3_rekey: no encryption in the system libsqlite3 */
EXPORT int SIcbf931747ce28d75(sqlite3 *db, const void *k, int n) { (void)db; (void)k; (void)n; return SQLITE_ERROR; }
EXPORT int SI36ddf861177da59c(sqlite3 *db, const void *k, int n) { (void)db; (void)k; (void)n; return SQLITE_ERROR; }
/* sqlite3_win32_set_directory, sqlite3_win32_reset_heap, sqlite3_win32_compact_heap */
EXPORT int SIf060fffd3e5c94b5(unsigned int type, const void *dir) { (void)type; (void)dir; return SQLITE_ERROR; }
EXPORT int SI4fb6877896ef7303(void) { return SQLITE_ERROR; }
EXPORT int SI8d447a033d183aaf(unsigned int *largest) { *largest = 0; return SQLITE_ERROR; }
/* sqlite3_create_disposable_module, sqlite3_dispose_module: virtual table modules not supported */
EXPORT void *SI252aeb4a9d3dc2ff(sqlite3 *db, const char *name, void *module, void *pAux, void *xDestroy)
{ (void)db; (void)name; (void)module; (void)pAux; (void)xDestroy; return 0; }
EXPORT void SIb739af05c351a5b0(void *p) { (void)p; }

/* ---- plain forwards (managed name in the body); the session extension (sqlite3session_*,
 * sqlite3changeset_*, sqlite3changegroup_*) is left out: its header is not in libsqlite3-dev ---- */
EXPORT void* SI32b0162a49ae8729(void) { return (void*)sqlite3_libversion(); }
EXPORT int SI00b5de0dbe05adc8(void) { return (int)sqlite3_libversion_number(); }
EXPORT void* SI609efcf96ea8408a(void) { return (void*)sqlite3_sourceid(); }
EXPORT int SIa26b8e5116b7d93b(void* a0) { return (int)sqlite3_compileoption_used(a0); }
EXPORT void* SIc3b0ae4f7a27b7a8(int a0) { return (void*)sqlite3_compileoption_get(a0); }
EXPORT int SI768767362ea03a94(int a0) { return (int)sqlite3_enable_shared_cache(a0); }
EXPORT int SI87a11c29fe1dc17b(void* a0, int a1) { return (int)sqlite3_enable_load_extension(a0, a1); }
EXPORT int SIdc2e4e1ccfa9a043(void* a0, const void* a1, const void* a2, void** a3) { return (int)sqlite3_load_extension(a0, a1, a2, (char **)a3); }
EXPORT int SI70e4ec628dd7e188(void* a0, void* a1, int a2) { return (int)sqlite3_overload_function(a0, a1, a2); }
EXPORT void* SIf8a71e249d9c661f(int a0) { return (void*)sqlite3_malloc(a0); }
EXPORT void* SI6e539204336d5b4b(sqlite3_uint64 a0) { return (void*)sqlite3_malloc64(a0); }
EXPORT void* SI19b2677a019ab7ab(void* a0, int a1) { return (void*)sqlite3_realloc(a0, a1); }
EXPORT void* SI4bf5a93645714882(void* a0, sqlite3_uint64 a1) { return (void*)sqlite3_realloc64(a0, a1); }
EXPORT sqlite3_uint64 SI8a3a9f59ab5f24ee(void* a0) { return (sqlite3_uint64)sqlite3_msize(a0); }
EXPORT void SIfc350ae509dc2b53(void* a0) { sqlite3_free(a0); }
EXPORT void SI3723ba2973e3b57b(void* a0) { sqlite3_interrupt(a0); }
EXPORT sqlite3_int64 SI3f596ca698b243fc(void* a0) { return (sqlite3_int64)sqlite3_last_insert_rowid(a0); }
EXPORT int SIf216ef3874529d42(void* a0) { return (int)sqlite3_changes(a0); }
EXPORT sqlite3_int64 SIc001296960f3e921(void) { return (sqlite3_int64)sqlite3_memory_used(); }
EXPORT sqlite3_int64 SI919f742193b92a4b(int a0) { return (sqlite3_int64)sqlite3_memory_highwater(a0); }
EXPORT int SIa62692883d0c456a(void) { return (int)sqlite3_shutdown(); }
EXPORT int SI8e33e5864c547f3f(void* a0, int a1) { return (int)sqlite3_busy_timeout(a0, a1); }
EXPORT int SIa3401e98cbad673e(void* a0) { return (int)sqlite3_clear_bindings(a0); }
EXPORT int SId6deafdcc0c75049(void* a0, int a1, const void* a2, int a3, void* a4) { return (int)sqlite3_bind_blob(a0, a1, a2, a3, a4); }
EXPORT int SI5b7374ef2d63d8eb(void* a0, int a1, double a2) { return (int)sqlite3_bind_double(a0, a1, a2); }
EXPORT int SIde347320a2d725fa(void* a0, int a1, int a2) { return (int)sqlite3_bind_int(a0, a1, a2); }
EXPORT int SI46481015c7f49c68(void* a0, int a1, sqlite3_int64 a2) { return (int)sqlite3_bind_int64(a0, a1, a2); }
EXPORT int SIa618e7f1e95b5c32(void* a0, int a1) { return (int)sqlite3_bind_null(a0, a1); }
EXPORT int SI2bc16556d60ccfcd(void* a0, int a1, const void* a2, int a3, void* a4) { return (int)sqlite3_bind_text(a0, a1, a2, a3, a4); }
EXPORT int SI31a566678d8c54ab(void* a0) { return (int)sqlite3_bind_parameter_count(a0); }
EXPORT int SIb3f045f05d2d1b0e(void* a0, const void* a1) { return (int)sqlite3_bind_parameter_index(a0, a1); }
EXPORT int SIf8ee6276be88ce12(void* a0) { return (int)sqlite3_column_count(a0); }
EXPORT int SI9c6d7cd7b7d38055(void* a0) { return (int)sqlite3_step(a0); }
EXPORT int SIb4089165600bb7f5(void* a0) { return (int)sqlite3_stmt_readonly(a0); }
EXPORT double SIa3f7b31190ce0815(void* a0, int a1) { return (double)sqlite3_column_double(a0, a1); }
EXPORT int SIbff6307869d58daf(void* a0, int a1) { return (int)sqlite3_column_int(a0, a1); }
EXPORT sqlite3_int64 SIf8364af380546f2d(void* a0, int a1) { return (sqlite3_int64)sqlite3_column_int64(a0, a1); }
EXPORT void* SIbc9b0b73a965892b(void* a0, int a1) { return (void*)sqlite3_column_blob(a0, a1); }
EXPORT int SId99ac2a61d035e11(void* a0, int a1) { return (int)sqlite3_column_bytes(a0, a1); }
EXPORT int SI989b754accd7cddf(void* a0, int a1) { return (int)sqlite3_column_bytes16(a0, a1); }
EXPORT int SI4983499b64278231(void* a0, int a1) { return (int)sqlite3_column_type(a0, a1); }
EXPORT int SIf86df75514f4442f(void* a0, const void* a1, int a2, void* a3, void* a4) { return (int)sqlite3_create_collation(a0, a1, a2, a3, a4); }
EXPORT int SI12a7c0808f3f99f2(void* a0) { return (int)sqlite3_aggregate_count(a0); }
EXPORT void* SI4abff63f9a080046(void* a0) { return (void*)sqlite3_value_blob(a0); }
EXPORT int SIea8388f7613ed158(void* a0) { return (int)sqlite3_value_bytes(a0); }
EXPORT int SIe7632ce587b97772(void* a0) { return (int)sqlite3_value_bytes16(a0); }
EXPORT double SI863e1ae0679961f5(void* a0) { return (double)sqlite3_value_double(a0); }
EXPORT int SIf356c1132676af25(void* a0) { return (int)sqlite3_value_int(a0); }
EXPORT sqlite3_int64 SIe57aa77c8884d3f9(void* a0) { return (sqlite3_int64)sqlite3_value_int64(a0); }
EXPORT int SIa0f9dd1158cbfb0c(void* a0) { return (int)sqlite3_value_type(a0); }
EXPORT void SIfca3960780d005fa(void* a0, const void* a1, int a2, void* a3) { sqlite3_result_blob(a0, a1, a2, a3); }
EXPORT void SI24bb313f312e2857(void* a0, double a1) { sqlite3_result_double(a0, a1); }
EXPORT void SIca6f27da046939cc(void* a0, const void* a1, int a2) { sqlite3_result_error(a0, a1, a2); }
EXPORT void SI633e1c91fb9a8aa1(void* a0, int a1) { sqlite3_result_error_code(a0, a1); }
EXPORT void SI69d8a1d378771295(void* a0) { sqlite3_result_error_toobig(a0); }
EXPORT void SI943321d364f02e5d(void* a0) { sqlite3_result_error_nomem(a0); }
EXPORT void SI23e7cf9c8e559e93(void* a0, void* a1) { sqlite3_result_value(a0, a1); }
EXPORT void SI4987aea8bdedf163(void* a0, int a1) { sqlite3_result_zeroblob(a0, a1); }
EXPORT void SIcd6b4ac0aeff7202(void* a0, int a1) { sqlite3_result_int(a0, a1); }
EXPORT void SI1527d54f96ad891e(void* a0, sqlite3_int64 a1) { sqlite3_result_int64(a0, a1); }
EXPORT void SI21d24eac30bb9014(void* a0) { sqlite3_result_null(a0); }
EXPORT void SI9196a02c851acbfb(void* a0, const void* a1, int a2, void* a3) { sqlite3_result_text(a0, a1, a2, a3); }
EXPORT void* SI79f6c64948ab63d2(void* a0, int a1) { return (void*)sqlite3_aggregate_context(a0, a1); }
EXPORT int SI462a496f3247faf2(void* a0, int a1, const void* a2, int a3, void* a4) { return (int)sqlite3_bind_text16(a0, a1, a2, a3, a4); }
EXPORT void SI36e67160052f7f69(void* a0, const void* a1, int a2) { sqlite3_result_error16(a0, a1, a2); }
EXPORT void SIc38599462746964c(void* a0, const void* a1, int a2, void* a3) { sqlite3_result_text16(a0, a1, a2, a3); }
EXPORT void SI4ceb9ee614df7639(void* a0, void* a1, void* a2) { sqlite3_busy_handler(a0, a1, a2); }
EXPORT void SI0a8f1a0337a9feb7(void* a0, int a1, void* a2, void* a3) { sqlite3_progress_handler(a0, a1, a2, a3); }
EXPORT void* SI2c7820fd77bf7594(void* a0, void* a1, void* a2) { return (void*)(intptr_t)sqlite3_set_authorizer(a0, a1, a2); }
EXPORT void* SI546abd8b90c0f48d(void* a0, void* a1, void* a2) { return (void*)sqlite3_update_hook(a0, a1, a2); }
EXPORT void* SIfd52d1389825aac4(void* a0, void* a1, void* a2) { return (void*)sqlite3_commit_hook(a0, a1, a2); }
EXPORT void* SI824276b89178ecbe(void* a0, void* a1, void* a2) { return (void*)sqlite3_trace(a0, a1, a2); }
EXPORT void* SI3f8b1cdb4dc92eff(void* a0, int a1, void* a2, void* a3) { return (void*)(intptr_t)sqlite3_trace_v2(a0, a1, a2, a3); }
EXPORT int SI0e7c9abcb195c68c(void* a0, int a1, int a2) { return (int)sqlite3_limit(a0, a1, a2); }
EXPORT int SI066df4a47deb7b95(void* a0, int a1, int* a2, int* a3, int a4) { return (int)sqlite3_db_status(a0, a1, a2, a3, a4); }
EXPORT void* SIea4313bfab0cfe57(void* a0, void* a1, void* a2) { return (void*)sqlite3_rollback_hook(a0, a1, a2); }
EXPORT void* SI7f41c842e0d89557(void* a0) { return (void*)sqlite3_db_handle(a0); }
EXPORT int SIe68a75d48671c8a5(void* a0) { return (int)sqlite3_db_release_memory(a0); }
EXPORT void* SI61a330d2e855b61b(void* a0, void* a1) { return (void*)sqlite3_db_filename(a0, a1); }
EXPORT int SI989b06a5a9b937fe(void* a0, void* a1) { return (int)sqlite3_db_readonly(a0, a1); }
EXPORT void* SIae9562605f0b7c06(void* a0, void* a1) { return (void*)sqlite3_next_stmt(a0, a1); }
EXPORT int SIdba35b6dcb77d463(void* a0, const void* a1, void* a2, void* a3, void** a4) { return (int)sqlite3_exec(a0, a1, a2, a3, (char **)a4); }
EXPORT int SI6d14611bb8b2c8bc(int a0) { return (int)sqlite3_release_memory(a0); }
EXPORT int SI3d45b939740dff51(void* a0) { return (int)sqlite3_get_autocommit(a0); }
EXPORT int SI07646c0ac405baf1(void* a0, int a1) { return (int)sqlite3_extended_result_codes(a0, a1); }
EXPORT int SI45d842f2d2322061(void* a0) { return (int)sqlite3_errcode(a0); }
EXPORT int SI03ee1370ff2172fd(void* a0) { return (int)sqlite3_extended_errcode(a0); }
EXPORT void* SIdfd4d81e1791b463(int a0) { return (void*)sqlite3_errstr(a0); }
EXPORT void SI950480ab972e108d(int a0, const void* a1) { sqlite3_log(a0, a1); }
EXPORT int SIb6d52d8cb2f1045a(void* a0, const void* a1, int a2, void* a3) { return (int)sqlite3_file_control(a0, a1, a2, a3); }
EXPORT void* SI83d1cf4976f57337(void* a0, const void* a1, void* a2, const void* a3) { return (void*)sqlite3_backup_init(a0, a1, a2, a3); }
EXPORT int SI8d676d5954c732bc(void* a0, int a1) { return (int)sqlite3_backup_step(a0, a1); }
EXPORT int SIa2a6050a8dbd3b7a(void* a0) { return (int)sqlite3_backup_remaining(a0); }
EXPORT int SI9cb7692f61998485(void* a0) { return (int)sqlite3_backup_pagecount(a0); }
EXPORT int SI00f2097672333949(void* a0) { return (int)sqlite3_blob_close(a0); }
EXPORT int SIc28b5d2d1f102994(void* a0) { return (int)sqlite3_blob_bytes(a0); }
EXPORT int SI327cfc7a6b1fd1fb(void* a0, const void* a1, const void* a2, const void* a3, sqlite3_int64 a4, int a5, void** a6) { return (int)sqlite3_blob_open(a0, a1, a2, a3, a4, a5, (sqlite3_blob **)a6); }
EXPORT int SIe25e8f29ef2a78eb(void* a0, const void* a1, int a2, int a3) { return (int)sqlite3_blob_read(a0, (void *)a1, a2, a3); }
EXPORT int SI1ae480d1861ed022(void* a0, sqlite3_int64 a1) { return (int)sqlite3_blob_reopen(a0, a1); }
EXPORT int SI674c3bc07fc17979(void* a0, const void* a1, int a2, int a3) { return (int)sqlite3_blob_write(a0, a1, a2, a3); }
EXPORT int SIfdb97bb7d9d0d622(void* a0, void* a1) { return (int)sqlite3_declare_vtab(a0, a1); }
