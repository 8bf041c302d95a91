#!/usr/bin/env python3
"""Counts the letter trigrams of an English word list into trigrams_en.json (read by Gardavex.Words.Model.Trigrams).

Usage: python3 count_trigrams.py [/usr/share/dict/words]   (Debian package wamerican)
Starts: the first two letters of each word; Counts: every three-letter sequence. Only lowercase a-z words of 3+ letters
(no proper names or possessives); sequences seen fewer than MIN_COUNT times are dropped to keep the file small.
"""
import collections, json, os, re, sys

MIN_COUNT = 3
source = sys.argv[1] if len(sys.argv) > 1 else "/usr/share/dict/words"
words = {w for w in open(source, encoding="utf-8").read().split() if re.fullmatch(r"[a-z]{3,}", w)}
starts, counts = collections.Counter(), collections.Counter()
for w in words:
    starts[w[:2]] += 1
    counts.update(w[i:i + 3] for i in range(len(w) - 2))
table = {
    "Starts": {k: v for k, v in sorted(starts.items()) if v >= MIN_COUNT},
    "Counts": {k: v for k, v in sorted(counts.items()) if v >= MIN_COUNT},
}
out = os.path.join(os.path.dirname(os.path.abspath(__file__)), "trigrams_en.json")
with open(out, "w", encoding="utf-8") as f:
    json.dump(table, f, separators=(",", ":"))
print(f"{len(words)} words, {len(table['Starts'])} starts, {len(table['Counts'])} trigrams -> {out}")
