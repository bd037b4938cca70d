#!/usr/bin/env python3
"""Writes the placeholder content under Content/ (run from Content/): solid-colour PNGs, the city map's
description and tiles, res_map, and the resource databases of images, sounds and strings. The string and image
ids are those the code and the configs name (string_ids.txt, image_ids.txt); a string's text is its id's words,
lower case, without "IDS_" and the words that only say what kind of text it is (IDS_CONTRACTS_COMPLETED_STRING:
"contracts completed"); a few texts that a layout sizes by their content are shorter (`short`)."""
import os, struct, zlib

def png(path, w, h, rgb):
    row = b'\0' + bytes(rgb) * w
    def chunk(kind, data):
        return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data))
    with open(path, 'wb') as f:
        f.write(b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 2, 0, 0, 0))
                + chunk(b'IDAT', zlib.compress(row * h, 9)) + chunk(b'IEND', b''))

def lines(path):
    return [l.strip() for l in open(path) if l.strip()]

# Placeholder images: (file, width, height, colour)
images = {
    'blank': ('res/images/blank.png', 32, 32, (128, 128, 128)),      # buttons, bars, small art
    'icon': ('res/images/icon.png', 48, 48, (230, 140, 30)),         # map icons
    'title': ('res/images/title.png', 800, 480, (20, 30, 60)),       # loading backgrounds
    'logo': ('res/images/logo.png', 256, 128, (230, 230, 230)),      # splash logo
    'dialog': ('res/images/dialog.png', 400, 240, (60, 60, 70)),     # dialog background
    'dialog_window': ('res/images/dialog_window.png', 700, 400, (60, 60, 70)),  # CDialogWindow, centred: the friend picker's Select All (450 px from the right) ends where its accept button (250 px from the left) starts, the before-hunt text (48% wide from x 285) holds its reward row; the five-day bonus's 32-px OK at y 310 has the 55-px foot of the dialogs' buttons below it
    'back': ('res/images/back.png', 32, 32, (40, 40, 48)),          # screen backgrounds and title bar, under the art
    'header': ('res/images/header.png', 32, 112, (40, 40, 48)),     # top strip behind the shop's tab captions (80-112)
    'hud_icon': ('res/images/hud_icon.png', 40, 40, (230, 140, 30)),  # bar icons (DRADARIA_ProgressBar): CBaseScreen stacks bars 40 px apart (VGA); a right-aligned value ends half an icon (20 px) before the end cap
    'bar_end': ('res/images/bar_end.png', 16, 40, (60, 60, 70)),     # bar end caps: a timer's bar is its text and 32 px wide, the text 15 px in (DRADARIA_GPSMap, VGA)
    'bar': ('res/images/bar.png', 32, 40, (60, 60, 70)),             # bar track
    'bar_fill': ('res/images/bar_fill.png', 32, 40, (128, 128, 128)),  # bar fill, over the track
    'shop_item': ('res/images/shop_item.png', 155, 155, (90, 90, 100)),  # square shop items (CShopItemButton, VGA): the new marker at x 107, sale at y 104, 32-px markers 16 px in
    'weapon_shop': ('res/images/weapon_shop.png', 150, 35, (90, 90, 100)),  # weapon shop buttons: 4 to a 600-px weapons page (VGA), the blank cell and three weapons inside the 640-px list right of the 160-px filters; with the 30-px strip, name and price 110 px
    'weapon_picture': ('res/images/weapon_picture.png', 150, 65, (70, 90, 110)),  # a weapon's shop picture (image_shop), on its button's art from y 30 (VGA): the name wraps at its width and lies at its height, the price below the name ends at the button's foot
    'tab_high': ('res/images/tab_high.png', 32, 40, (128, 128, 128)),  # the shop's current tab, 8 px above the others: its 25-px caption is centred 5 px below their top
    'tab_end_high': ('res/images/tab_end_high.png', 8, 40, (128, 128, 128)),
    'tab_icon': ('res/images/tab_icon.png', 32, 14, (230, 140, 30)),  # shop tab icons, at the foot of a 32-px tab, below that caption
    'line': ('res/images/line.png', 32, 4, (128, 128, 128)),        # border lines under tab captions
    'mark': ('res/images/mark.png', 32, 32, (230, 140, 30)),         # the chosen radio button
    'zoom_track': ('res/images/zoom_track.png', 82, 288, (40, 40, 48)),  # CZoomSliderControl: the 32x32 thumb's arc (355 px round a point 290 px left of the control, +-21 degrees) spans x 41-65, y +-127 of the middle
    'avatar': ('res/images/avatar.png', 96, 96, (70, 130, 180)),     # avatars (avatars.xml)
    'weapon_button': ('res/images/weapon_button.png', 190, 95, (90, 90, 100)),  # weapon slots: CMainItemScreen's 95-pixel row
    'career_frame': ('res/images/career_frame.png', 760, 52, (60, 60, 70)),  # career rows (StatItem), as wide as their list: with its 13-px scroll bar, 13-px margins; 36-px names, 8-px insets (VGA)
    'tab_end': ('res/images/tab_end.png', 8, 32, (128, 128, 128)),  # tabs' end caps: a tab is its caption and its two caps wide (CTabWindow, BaseDialog)
}
for f, w, h, c in images.values():
    png(f, w, h, c)
os.makedirs('res/common/wvga_hiend/shop', exist_ok=True)
png('res/common/wvga_hiend/shop/ex_250_icon.png', 48, 48, (230, 140, 30))  # named in CIAPCurrencyManager
special = {'IDB_TITLE': 'title', 'IDB_LOADING_SCREEN_1': 'title', 'IDB_ZENMETOR_LOGO': 'logo',
           'IDB_AWARDS_BG': 'title', 'IDB_ACHIEVEMENT_BG': 'dialog',
           'IDB_DIALOG_WINDOW_BG': 'dialog_window', 'IDB_HAUNT': 'icon', 'IDB_INFORMANT': 'icon', 'IDB_SHOP': 'icon',
           'IDB_HOME': 'icon', 'IDB_BAR': 'icon', 'IDB_COOPERATION': 'icon', 'IDB_CAMERA_UNLOCKED': 'icon',
           'IDB_CAMERA_OPEN': 'icon', 'IDB_CAMERA_STORY_MISSION': 'icon', 'IDB_CAMERA_RANDOM_MISSION': 'icon',
           'IDB_HUD_BACKGROUND': 'back', 'IDB_MENU_HONEYCOMD_BOTTOM': 'back',
           'IDB_ZOOM_TRACK': 'zoom_track',
           'IDB_MENU_HONEYCOMD_UP': 'header', 'IDB_HUD_TAB_TILE': 'back', 'IDB_BG_BORDER': 'line', 'IDB_BG_BORDER_FLIP': 'line',
           'IDB_RADIO_BUTTON_ON': 'mark', 'IDB_BUTTON_WEAPON': 'weapon_button', 'IDB_BUTTON_GEAR': 'weapon_button',
           'IDB_FRAME_RED_CAREER': 'career_frame'}
special.update(('IDB_TABCONTROL_%s_%s' % (side, state), 'tab_end') for side in ['LEFT', 'RIGHT'] for state in ['ON', 'OFF', 'ON_HIGH'])
special.update({'IDB_HUD_HANDGUN_BULLET_ICON': 'hud_icon', 'IDB_HUD_PROGRESSBAR_LEFT': 'bar_end', 'IDB_HUD_PROGRESSBAR_RIGHT': 'bar_end',
                'IDB_HUD_PROGRESSBAR': 'bar', 'IDB_SHOP_ICON_ADCOLONY': 'shop_item', 'IDB_SQUARE_SHOP_ICON_ACTIVE': 'shop_item',
                'IDB_SQUARE_SHOP_ICON_ACTIVE_GREEN': 'shop_item', 'IDB_WEAPON_SHOP_ICON_ACTIVE': 'weapon_shop',
                'IDB_WEAPON_SHOP_ICON_ACTIVE_GREEN': 'weapon_shop', 'IDB_TABCONTROL_ON_HIGH': 'tab_high',
                'IDB_TABCONTROL_LEFT_ON_HIGH': 'tab_end_high', 'IDB_TABCONTROL_RIGHT_ON_HIGH': 'tab_end_high'})
special['IDB_AVATAR_10'] = 'avatar'  # a friend's row (CFriendWindow): its three text lines share the avatar's height
special.update(('IDB_HUD_ICON_' + i, 'hud_icon') for i in ['MONEY', 'CREDITS', 'ENERGY', 'EXP', 'HEALTH', 'ARMOR', 'XP_MULTY_1', 'XP_MULTY_2', 'XP_MULTY_3'])
special.update(('IDB_HUD_PROGRESSBAR_' + c, 'bar_fill') for c in ['BLUE', 'BROWN', 'DARK_RED', 'GREEN', 'ORANGE', 'SWAMP'])
special.update(('IDB_TAB_' + t, 'tab_icon') for t in ['MONEY', 'WEAPONS', 'ENERGY', 'AMMO', 'MEDIC'])
ids = sorted(set(lines('build/image_ids.txt')) | set(special) | {'IDB_TIP_1', 'IDB_AVATAR_01', 'IDB_ACHIEVEMENT'})
with open('resource_images.txt', 'w') as f:
    f.write('# Images: every one is a placeholder (see build/placeholders.py)\n')
    f.write('keyset KEYSET_LOADING_SCREENS=IDB_LOADING_SCREEN_1\n')
    for i in ids:
        f.write('file %s=%s\n' % (i, images[special.get(i, 'blank')][0]))

# The city map: 3x2 tiles of 256x256, drawn at twice their size; it holds the items, whose positions VGA doubles (x up to 1408)
tiles = [(90, 110, 80), (100, 120, 90), (90, 110, 80), (100, 120, 90), (90, 110, 80), (100, 120, 90)]
res_map = ['GPS_MAP_DESCRIPTION=res/gps/map.xml']
with open('res/gps/map.xml', 'w') as f:
    f.write('<?xml version="1.0" encoding="utf-8"?>\n<!-- City map (DRADARIA_GPSMap, CLoadingGPSMap): size in screen pixels, tiles row by row -->\n')
    f.write('<maps>\n  <map width="1536" height="1024" tiles_count_x="3" tiles_count_y="2">\n')
    for n, c in enumerate(tiles):
        png('res/gps/tile_%d.png' % n, 256, 256, c)
        f.write('    <tile path="res/gps/tile_%d.png" />\n' % n)
        res_map.append('GPS_TILE_%d=res/gps/tile_%d.png' % (n, n))
    f.write('  </map>\n</maps>\n')

# res_map: "id=path" a line, LF ends, no comments (its parser takes every line). Paths that the configs name
# (weapon art and sounds, the location's ambient sound) must be here: ResMap.getResourceID looks them up.
# IDB_PLACEHOLDER is the ammo's shop button and picture (ammo.xml), a square shop item.
res_map += ['IDB_PLACEHOLDER=res/images/shop_item.png', 'IDB_BLANK=res/images/blank.png', 'IDB_WEAPON_PICTURE=res/images/weapon_picture.png', 'IDB_AVATAR_PLACEHOLDER=res/images/avatar.png', 'IDB_TIP_1=res/images/dialog.png', 'M3G_WEAPON_PISTOL=res/m3g/weapon_pistol.m3g',
            'M3G_WEAPON_ROCKET_LAUNCHER=res/m3g/weapon_rocket_launcher.m3g',
            'IDM_SILENCE=res/sounds/silence.wav']
# 3D placeholders, written at build time from build/m3g/ (CKWriteXnb); Loader.load drops the .m3g. The raw binaries
# below are read through the resource_dh3d database.
res_map += ['M3G_LOCATION_MONUMENT_SQ=res/m3g/location_monument_sq.m3g', 'M3G_CHARACTER_GUY_BODY=res/m3g/guy_body.m3g',
            'M3G_CHARACTER_GUY_HEAD=res/m3g/guy_head.m3g', 'IDB_CHARACTER_GUY_SKIN=res/m3g/guy_skin',
            'BIN_WOUNDING=res/m3g/hud_hit.m3g', 'BIN_ARMOR_HIT=res/m3g/hud_hit.m3g', 'BIN_SKYBOX=res/m3g/skybox.m3g',
            'BIN_M3G_GRENADE=res/m3g/grenade.m3g', 'BIN_M3G_EFFECT_SMOKE_SYSTEM=res/m3g/smoke.m3g',
            'BIN_M3G_HIT_EFFECT_BLAST=res/m3g/blast.m3g', 'BIN_M3G_HIT_EFFECT_BLOOD=res/m3g/blood.m3g', 'M3G_SCOPE_MP5=res/m3g/scope_mp5.m3g',
            'M3G_ENEMY_WEAPON_PISTOL=res/m3g/enemy_pistol.m3g']
res_map += ['BIN_CHARACTER_MARK_%s_M3G=res/m3g/mark.m3g' % m for m in ['MIND_BOSS', 'MIND_MINION', 'MIND_CIVILIAN', 'SIDE_UNKNOWN']]
raw = {'ANM_COMMON': 'res/m3g/common_animation.anm', 'MAP_COMMON': 'res/m3g/common_animation.map', 'SG_DEFAULT': 'res/m3g/SG_DEFAULT.bin'}
res_map += ['%s=%s' % i for i in sorted(raw.items())]
os.makedirs('res/m3g', exist_ok=True)
# The characters' animation clips (AnimationImpl.load, big endian): type, bytes a packed value, clip count; each clip
# its zero-ended name, start and end ms, no events, no channels. The clips' channel map (AnimatableSwerveObject): none.
clips = ['idle_01', 'walk_01', 'wound_01', 'affride01', 'death_shoot_front_01', 'death_shoot_back_01', 'run_simple',
         'girl_walk', 'girl_run', 'run_crouch', 'run_wound', 'tranquilise', 'fire_stand_mashinegun_front', 'get_pistol',
         'get_rifle', 'get_shotgun', 'get_mashinegun']
anm = struct.pack('>iBh', 0, 1, len(clips))
for c in clips:
    anm += c.encode() + b'\0' + struct.pack('>iiHh', 0, 1000, 0, 0)
open(raw['ANM_COMMON'], 'wb').write(anm)
open(raw['MAP_COMMON'], 'wb').write(struct.pack('>h', 0))
# The default sprite set (SG_Instance, little endian): no palettes, tints or sprites; one archetype with one character
# (sprite map 0) and two animations of one empty 100 ms frame (the hunt's cursor).
open(raw['SG_DEFAULT'], 'wb').write(struct.pack('<5HHbH', 0, 0, 0, 0, 1, 1, 0, 2) + struct.pack('<HHB', 1, 100, 0) * 2)
with open('resource_dh3d.txt', 'w') as f:
    f.write('# 3D data read raw (see build/placeholders.py)\n')
    for i in sorted(raw):
        f.write('file %s=%s\n' % (i, raw[i]))
open('build/blobs/res_map', 'w', newline='\n').write('\n'.join(res_map) + '\n')

# Sounds: all are one silent SoundEffect, res/sounds/silence.xnb, written at build time (CKSilentSound)
with open('resource_sounds.txt', 'w') as f:
    f.write('# Sounds: every one is silence (res/sounds/silence.xnb, written at build time)\n')
    for s in ['IDM_MENU_MUSIC', 'IDM_MENU_WINDOW_BUTTON', 'IDM_MENU_WINDOW_OPEN_CLOSE', 'IDM_MAP_INFO_POPUP',
              'IDM_SUBCONTRACTING_COLLECT', 'IDM_CHARACTER_BULLET_CLOSE', 'IDM_CHARACTER_ENEMY_WOUND_MAN_01', 'IDM_HEADSHOT',
              'IDM_MEN_HIT1_37', 'IDM_SPECIAL_AP_MEDKIT', 'IDM_SPECIAL_DUCK', 'IDM_ARMOR_HIT', 'IDM_SLOW_START', 'IDM_SLOW_END',
              'IDM_SLOW_GUNSHOT', 'IDM_HEART_BEAT', 'IDM_BARREL_EXPLOSION', 'IDM_GRENADE_EXPLOSION', 'IDM_FIRE_EMPTY',
              'IDM_SCOPE_ON', 'IDM_SCOPE_OFF', 'IDM_LEVEL_UP', 'IDM_MISSION_COMPLETE']:
        f.write('sound %s=res/sounds/silence.wav\n' % s)
    # The hunt's random sounds (PlayRandomSound) pick from these
    for k in ['BAD_GUY_ALERT', 'CIVIC_ALERT', 'MEN_HIT_FULL_HEALTH', 'MEN_HIT_LOW_HEALTH', 'WOMEN_ALERT',
              'WOMEN_HIT_FULL_HEALTH', 'WOMEN_HIT_LOW_HEALTH', 'TRICKSHOT_ACHIEVED']:
        f.write('keyset KEYSET_SOUND_%s=IDM_MEN_HIT1_37\n' % k)

# Strings: the text of each id is its words, lower case, without "IDS_" and the words that only say what kind of text it is
kinds = {'STRING', 'TITLE', 'TEXT', 'BUTTON', 'DIALOG', 'MENU'}
def text(s):
    words = s[4:].split('_')
    return ' '.join([w for w in words if w not in kinds] or words).lower()
extra = ['IDS_WEAPON_PISTOL_NAME', 'IDS_WEAPON_PISTOL_DESC', 'IDS_WEAPON_PISTOL_STATS', 'IDS_AMMO_PISTOL_NAME',
         'IDS_AMMO_PISTOL_DESC', 'IDS_AMMO_RIFLE_NAME', 'IDS_AMMO_RIFLE_DESC', 'IDS_WEAPON_ROCKET_LAUNCHER_NAME',
         'IDS_WEAPON_ROCKET_LAUNCHER_DESC', 'IDS_WEAPON_ROCKET_LAUNCHER_STATS', 'IDS_AMMO_ROCKET_NAME', 'IDS_AMMO_ROCKET_DESC', 'IDS_TIP_1', 'IDS_LOCATION_MONUMENT_SQ', 'IDS_MISSION_1_NAME',
         'IDS_MISSION_1_OBJECTIVE_TITLE', 'IDS_MISSION_1_OBJECTIVE_GOAL', 'IDS_HAUNT_MONUMENT_SQ',
         'IDS_HAUNT_MONUMENT_SQ_DESC', 'IDS_SCOPE_NONE']
# Texts shown where a layout sizes itself by its content or is fixed narrow: without the words that name their screen.
# The shop's 155-px items (a caption in a line, a name in two); the five-day bonus's day row (five columns in 80% of the
# dialog: money is "$" before its amount, as "money" and an amount overflow it); the news's 180-px send-back button;
# weapon names in a line on a 150-px weapon shop button and left of the ammo count on a weapon slot, a locked weapon's
# caption on that button; the shop's five tab captions, sized by their text, in the 480 px right of its 320-px info tab.
short = {'IDS_AWARD_CREDITS': 'award', 'IDS_AMMO_PISTOL_NAME': 'ammo pistol', 'IDS_AMMO_RIFLE_NAME': 'ammo rifle',
         'IDS_AMMO_ROCKET_NAME': 'ammo rocket', 'IDS_SHOP_AMMO_NO_WEAPON': 'no weapon',
         'IDS_FIVE_DAYS_BONUS_MONEY': '$', 'IDS_FIVE_DAYS_BONUS_CHANCE': 'chance', 'IDS_FIVE_DAYS_BONUS_TODAY': 'today',
         'IDS_FIVE_DAYS_BONUS_TOMORROW': 'tomorrow', 'IDS_FRIENDS_SEND_GIFT_BACK': 'send gift back',
         'IDS_WEAPON_MP5_NAME': 'mp5', 'IDS_WEAPON_PISTOL_NAME': 'pistol', 'IDS_WEAPON_ROCKET_LAUNCHER_NAME': 'rocket', 'IDS_ITEM_UNLOCK_LEVEL': 'unlock level',
         'IDS_TAB_BANK': 'bank', 'IDS_TAB_WEAPONS': 'weapons', 'IDS_TAB_ENERGY': 'energy', 'IDS_TAB_AMMO': 'ammo', 'IDS_TAB_OTHER': 'other'}
# Texts the code formats with values: after their words, one place for each value that their callers pass (the fewest
# where callers differ), in the syntax their formatter reads. A number: that many printf places for XString.Format;
# else the places themselves: string.Format's, and the [tags] that CGPSHuntingItem.ParametrizeText and the map's
# [LocationName] replace in the configs' bounty and mission texts.
places = dict.fromkeys(['IDS_PUSH_INFORMANT_READY', 'IDS_MESSAGE_LOW_AMMO_IN_MAIN_WEAPON', 'IDS_MESSAGE_NO_ENERGY',
                        'IDS_MESSAGE_NOT_READY_TO_SMALL_RANGE_WEAPON', 'IDS_MESSAGE_YOU_NEED_WEAPON',
                        'IDS_SHOP_AMMO_STATS_COUNT', 'IDS_SHOP_AMMO_STATS_PRICE_CREDITS',
                        'IDS_SHOP_AMMO_STATS_PRICE_CASH', 'IDS_POPUP_XP_MULTIPLIER', 'IDS_YOU_ARE_INVITED_INTO_GUILD',
                        'IDS_FRIENDS_YOU_KILLED_BY_FRIEND', 'IDS_FRIENDS_YOU_KILLED_BY_FRIEND_AVENGED',
                        'IDS_SHOP_GO_PILL_STATS', 'IDS_DIALOG_NEW_LEVEL', 'IDS_DIALOG_NEW_LEVEL_WEAPON_UNLOCKED',
                        'IDS_BOUNTY_CONTRACT_COMPLETE', 'IDS_SHOP_ARMOR_STATS', 'IDS_SHOP_WEAPON_STATS_BONUS_XP',
                        'IDS_POPUP_ENEMY_LEFT', 'IDS_POPUP_ENEMIES_LEFT', 'IDS_DAILY_BONUS_TEXT_DAYS',
                        'IDS_DAILY_BONUS_BONUS', 'IDS_GPS_CAMERA_LEVEL', 'IDS_ITEM_UNLOCK_LEVEL',
                        'IDS_FRIENDS_INVITE_TO_MISSION', 'IDS_GIFT_FROM_SERVER_NEWSFEED', 'IDS_YOU_INVITED_FRIEND',
                        'IDS_FRIEND_JOINED_GAME_NEWSFEED', 'IDS_INVITATION_ACCEPTED', 'IDS_INVITATION_DECLINED',
                        'IDS_FRIEND_JOINED_GAME_POPUP', 'IDS_ADCOLONY_VIDEO_SHOWED_TEXT',
                        'IDS_ADCOLONY_ONE_CREDIT_EARNED_TEXT', 'IDS_CHALLENGE_REWARD_XP', 'IDS_CHALLENGE_REWARD_SOFT',
                        'IDS_CHALLENGE_REWARD_CREDITS', 'IDS_FIVE_DAYS_BONUS_MONEY', 'IDS_FIVE_DAYS_BONUS_CREDITS',
                        'IDS_FIVE_DAYS_BONUS_MEDKITS', 'IDS_LOADING_PROGRESS'], 1)
places.update(dict.fromkeys(['IDS_GIFT_RECIEVED_TEXT', 'IDS_CHALLENGE_COMPLETED_SOLO_INGAME',
                             'IDS_CHALLENGE_INVITE_NEWS_FEED', 'IDS_CHALLENGE_INVITE_PUSH_TEXT',
                             'IDS_GIFT_FROM_FRIEND_NEWSFEED', 'IDS_CHALLENGE_INVITE_ACCEPTED',
                             'IDS_CHALLENGE_INVITE_DECLINED', 'IDS_FRIEND_JOINED_GAME_POPUP_RECEIVE',
                             'IDS_CHALLENGE_COMPLETE_PUSH_TEXT'], 2))
places.update(dict.fromkeys(['IDS_CHALLENGE_LIST_TEXT', 'IDS_GIFT_RECIEVED_MULTIPLE_TEXT',
                             'IDS_CHALLENGE_INVITE_DIALOG_TEXT', 'IDS_CHALLENGE_FRIEND_COMPLETED_POPUP_MESSAGE',
                             'IDS_HELP_TEXT_ABOUT'], 3))
places.update(dict.fromkeys(['IDS_CHALLENGE_MULTIPLE_INVITE_DIALOG_TEXT', 'IDS_CHALLENGE_COMPLETE_MULTIPLE_TEXT',
                             'IDS_SHOP_WEAPON_STATS'], 5))
places.update(dict.fromkeys(['IDS_ITEM_INTRODUCE_TEXT', 'IDS_ADCOLONY_FEATURED_INSTALL_TEXT', 'IDS_ADCOLONY_EARN_ONE_CREDIT',
                             'IDS_ADCOLONY_SHOW_VIDEO_DIALOG_TEXT', 'IDS_ADCOLONY_FEATURED_INSTALL_ONE_CREDIT_TEXT'], ' {0}'))
places.update(dict.fromkeys(['IDS_MISSION_1_OBJECTIVE_GOAL', 'IDS_MISSION_2_OBJECTIVE_GOAL'], ' [BossName] [PlayerName]'))
places.update(dict.fromkeys(['IDS_BOUNTY_1_TEXT', 'IDS_BOUNTY_1_GOAL'], ' [BossName] [PlayerName] [LocationName]'))
def place(s):
    p = places.get(s, '')
    return ' %s' * p if isinstance(p, int) else p
with open('res/common/text/en.txt', 'w') as f:
    f.write('# Strings: the text of each id is its words, lower case, without "IDS_" and STRING, TITLE, TEXT, BUTTON, DIALOG, MENU'
            ' (a few shorter), and a place for each value the code formats it with (build/placeholders.py)\n')
    for s in sorted(set(lines('build/string_ids.txt')) | set(extra)):
        f.write('text %s=%s\n' % (s, short.get(s, text(s)) + place(s)))

# The menus' sounds (CDH_SoundManager plays them once the media player follows the settings), silence too
with open('resource_sounds.txt', 'a') as f:
    for s in ['IDM_BUTTON_PRESSED', 'IDM_MENU_CLICK', 'IDM_MENU_PURCHASE_COMPLETE', 'IDM_MENU_WEAPON_SMITH', 'IDM_WINDOW_FLYOUT']:
        f.write('sound %s=res/sounds/silence.wav\n' % s)
