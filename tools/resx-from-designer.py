#!/usr/bin/env python3
"""Writes the .resx that a strongly typed resource class (Rs.Designer.cs and the like) reads.

Each string member's text is the one its doc comment shows ("Looks up a localized string similar
to ..."). The .resx is written beside the class and named by the ResourceManager's base name, so the
build (Directory.Build.targets) embeds it under that name. Usage: resx-from-designer.py FILE.cs ...
"""
import html, os, re, sys

HEAD = '''<?xml version="1.0" encoding="utf-8"?>
<root>
  <resheader name="resmimetype"><value>text/microsoft-resx</value></resheader>
  <resheader name="version"><value>2.0</value></resheader>
  <resheader name="reader"><value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>
  <resheader name="writer"><value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>
'''
MEMBER = re.compile(r'((?:[ \t]*///[^\n]*\n)+)[ \t]*(?:public|internal) static string (\w+)\s*\{(?:[^{}]|\{[^{}]*?)*?ResourceManager\.GetString\(((?:"[^"]*"\s*\+\s*)*"[^"]*")')
BASE = re.compile(r'new global::System\.Resources\.ResourceManager\("([^"]+)"')

def text_of(comment):
    lines = [re.sub(r'^\s*///\s?', '', l) for l in comment.splitlines()]
    lines = [l for l in lines if l.strip() not in ('<summary>', '</summary>')]
    body = '\n'.join(l[2:] if l.startswith('  ') else l for l in lines)
    m = re.search(r'Looks up a localized string similar to (.*)', body, re.S)
    if not m:
        return None
    s = m.group(1).rstrip()
    s = s.replace(' [rest of string was truncated]";.', '').replace(' [rest of string was truncated]', '')
    if s.endswith('.'):
        s = s[:-1]
    return html.unescape(s)

for path in sys.argv[1:]:
    src = open(path, encoding='utf-8-sig').read()
    base = BASE.search(src)
    if not base:
        print('no ResourceManager base name in', path, file=sys.stderr)
        continue
    out = [HEAD]
    for comment, member, key in MEMBER.findall(src):
        key = ''.join(re.findall(r'"([^"]*)"', key))
        value = text_of(comment)
        if value is None:
            continue
        out.append('  <data name="%s" xml:space="preserve"><value>%s</value></data>\n'
                   % (html.escape(key), html.escape(value, quote=False)))
    out.append('</root>\n')
    target = os.path.join(os.path.dirname(path), base.group(1) + '.resx')
    with open(target, 'w', encoding='utf-8') as f:
        f.write(''.join(out))
    print(target, len(out) - 2)
